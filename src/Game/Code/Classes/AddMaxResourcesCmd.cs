namespace GartaLin.Classes
{
    // Raise the cap of every resource by maxResources (a storage was built or upgraded).
    public class AddMaxResourcesCmd
    {
        public int maxResources;
    }
}
