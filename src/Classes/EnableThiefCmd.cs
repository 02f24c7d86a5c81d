/*
 * Plain command object carrying a single boolean, state, to whichever handler receives it.
 */
namespace GartaLin.Classes
{
    public class EnableThiefCmd
    {
        public bool state;
    }
}
