namespace GartaLin
{
    // Take resources from the level's stock (ResourceManager).
    public class PopResourcesCmd
    {
        public Resource[] resources;
    }
}
