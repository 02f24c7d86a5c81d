/*
 * Event data carrying the resource map entity that moved.
 */
using GartaLin.Classes;

namespace GartaLin.Events
{
    public class EventObjectMoved
    {
        public ResourceMapEntity target;
    }
}
