using uFrame.Kernel;

namespace GartaLin
{
	// Short way to the running kernel's container: Container.Resolve<LevelSettingsService>().
	public static class Container
	{
		public static T Resolve<T>() where T : class
		{
			return uFrameKernel.Container.Resolve<T>();
		}
	}
}
