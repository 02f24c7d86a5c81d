/*
 * Event message naming the resource type that reached its maximum.
 */
namespace GartaLin.Services
{
    public class EventMaxResourcesReached
    {
        public Resource.eType type;
    }
}
