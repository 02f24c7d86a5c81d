// Stand-in for uFrame's kernel (uFrame is not available here): registers, injects and sets up the services below it.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using uFrame.IOC;
using UnityEngine;

namespace uFrame.Kernel
{
	public class KernelLoadedEvent
	{
		public uFrameKernel Kernel;
	}

	public class uFrameKernel : MonoBehaviour
	{
		static uFrameKernel instance;
		static IUFrameContainer container;
		static IEventAggregator eventAggregator;

		readonly List<ISystemService> services = new List<ISystemService>();

		public static uFrameKernel Instance => instance;
		public static bool IsKernelLoaded { get; private set; }

		// Outlives kernels, like the object-bound subscriptions made on it before a kernel wakes.
		public static IEventAggregator EventAggregator => eventAggregator ?? (eventAggregator = new EventAggregator());

		public static IUFrameContainer Container
		{
			get
			{
				if (container == null)
				{
					container = new UFrameContainer();
					container.RegisterInstance<IUFrameContainer>(container);
					container.RegisterInstance<IEventAggregator>(EventAggregator);
				}
				return container;
			}
		}

		public void Publish<T>(T message) => EventAggregator.Publish(message);

		// A scene that brings its own kernel replaces the one before it.
		protected virtual void Awake()
		{
			if (instance != null && instance != this) instance.Release();
			instance = this;
		}

		// Start, not Awake: the scene's objects (and the services below) all exist by now.
		protected virtual IEnumerator Start()
		{
			if (instance != this) yield break;
			var c = Container;
			if (GetComponentInChildren<SceneManagementService>() == null) gameObject.AddComponent<SceneManagementService>();

			foreach (var loader in GetComponentsInChildren<MonoBehaviour>().Where(b => b.enabled && b.gameObject.activeInHierarchy).OfType<ISystemLoader>())
			{
				c.Inject(loader);
				loader.Load();
			}
			foreach (var service in GetComponentsInChildren<SystemServiceMonoBehavior>().Where(s => s.enabled && s.gameObject.activeInHierarchy))
				c.RegisterService(service);
			c.InjectAll();

			services.Clear();
			services.AddRange(c.ResolveAll<ISystemService>());
			foreach (var service in services.ToArray())
			{
				var setup = service.SetupAsync();
				if (setup == null) continue;
				while (setup.MoveNext()) yield return setup.Current;
			}
			foreach (var service in services.ToArray()) service.Setup();
			foreach (var service in services.ToArray()) service.Loaded();

			IsKernelLoaded = true;
			Publish(new KernelLoadedEvent { Kernel = this });
			foreach (var service in services.OfType<SystemService>().ToArray()) service.KernelLoaded();
		}

		protected virtual void OnDestroy()
		{
			if (instance == this) Release();
		}

		// Drops this kernel's container and the subscriptions of its plain services.
		void Release()
		{
			if (IsKernelLoaded && container != null) container.Resolve<SceneManagementService>()?.UnloadAll();
			foreach (var service in services.OfType<SystemService>()) service.Dispose();
			services.Clear();
			if (instance == this)
			{
				instance = null;
				container = null;
				IsKernelLoaded = false;
			}
		}
	}
}
