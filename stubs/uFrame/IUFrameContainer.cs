// Stand-in for uFrame's IOC container interface (uFrame is not available here).
using System.Collections.Generic;
using uFrame.Kernel;

namespace uFrame.IOC
{
	public interface IUFrameContainer
	{
		void RegisterInstance<T>(T instance, string name = null);
		void RegisterService(ISystemService service);
		T Resolve<T>(string name = null, bool requireInstance = false, params object[] args) where T : class;
		IEnumerable<T> ResolveAll<T>();
		void Inject(object obj);
		void InjectAll();
	}
}
