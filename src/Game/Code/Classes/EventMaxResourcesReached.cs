namespace GartaLin.Services
{
    // Resources of this type were pushed over the cap and cut.
    public class EventMaxResourcesReached
    {
        public Resource.eType type;
    }
}
