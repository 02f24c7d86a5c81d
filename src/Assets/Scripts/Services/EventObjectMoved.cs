using GartaLin.Classes;

namespace GartaLin.Events
{
    // A hovered map object moved: its hint and outline follow it.
    public class EventObjectMoved
    {
        public ResourceMapEntity target;
    }
}
