/*
 * Event message carrying an enabled flag and a guid string.
 */
namespace GartaLin.Classes
{
    public class SetArrorEvent
    {
        public bool enabled;
        public string guid;
    }
}
