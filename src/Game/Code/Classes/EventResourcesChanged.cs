namespace GartaLin
{
    // The count of one resource type changed (ResourceManager).
    public class EventResourcesChanged
    {
        public Resource.eType Type;
        public int Count;
    }
}
