/*
 * Registers one new PathService in the kernel container when the system loads.
 */
using uFrame.Kernel;

namespace GartaLin
{
    public class PathServiceLoader : SystemLoader
    {
        public override void Load()
        {
            Container.RegisterService(new PathService());
        }
    }
}
