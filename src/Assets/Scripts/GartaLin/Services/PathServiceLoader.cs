using uFrame.Kernel;

namespace GartaLin
{
    // The level scene's system loader: registers the plain PathService, which is not a component
    // and so is not found among the kernel's children.
    public class PathServiceLoader : SystemLoader
    {
        public override void Load()
        {
            Container.RegisterService(new PathService());
        }
    }
}
