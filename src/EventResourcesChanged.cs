/*
 * Event data naming a resource type and its count.
 */
namespace GartaLin
{
    public class EventResourcesChanged
    {
        public Resource.eType Type;
        public int Count;
    }
}
