// Stand-in for uFrame's IOC container interface (uFrame is not available here).
using System;
using System.Collections.Generic;
using uFrame.Kernel;

namespace uFrame.IOC
{
	public interface IUFrameContainer
	{
		void RegisterInstance<T>(T instance, string name = null);
		void RegisterInstance(Type baseType, object instance, string name = null);
		void RegisterService(ISystemService service);
		T Resolve<T>(string name = null, bool requireInstance = false, params object[] args) where T : class;
		object Resolve(Type baseType, string name = null, bool requireInstance = false, params object[] args);
		IEnumerable<T> ResolveAll<T>();
		void Inject(object obj);
		void InjectAll();
	}
}
