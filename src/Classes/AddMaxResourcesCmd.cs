/*
 * Raises ResourceManager's cap, when the level has one, by maxResources until unload.
 */
namespace GartaLin.Classes
{
    public class AddMaxResourcesCmd
    {
        public int maxResources;
    }
}
