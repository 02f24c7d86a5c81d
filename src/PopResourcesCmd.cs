/*
 * Command message that carries the resources to pop; it only holds data.
 */
namespace GartaLin
{
    public class PopResourcesCmd
    {
        public Resource[] resources;
    }
}
