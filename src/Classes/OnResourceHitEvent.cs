/*
 * Event payload that names the resource map entity which was hit.
 */
using GartaLin.Classes;

namespace GartaLin.Classes
{
    public class OnResourceHitEvent
    {
        public ResourceMapEntity target;
    }
}
