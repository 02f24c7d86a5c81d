/*
 * Static shortcut that resolves services from the uFrame kernel container.
 */
using uFrame.Kernel;

namespace GartaLin
{
	public static class Container
	{
		public static T Resolve<T>() where T : class
		{
			return uFrameKernel.Container.Resolve<T>();
		}
	}
}
