// Stand-in for uFrame's system services and loaders (uFrame is not available here).
using System;
using System.Collections;
using System.Reactive.Disposables;
using uFrame.IOC;
using UniRx;
using UnityEngine;

namespace uFrame.Kernel
{
	public interface ISystemService
	{
		void Setup();
		IEnumerator SetupAsync();
		void Loaded();
	}

	// A service that is not a component; a loader registers it in the kernel's container.
	public class SystemService : ISystemService, IDisposable, IStreamOwner
	{
		readonly CompositeDisposable disposer = new CompositeDisposable();

		public IEventAggregator EventAggregator => uFrameKernel.EventAggregator;

		public virtual void Setup() { }
		public virtual IEnumerator SetupAsync() { yield break; }
		public virtual void Loaded() { }
		public virtual void KernelLoaded() { }

		public ObservableStream<T> OnEvent<T>() => EventAggregator.GetEvent<T>().OwnedBy(this);
		public void Publish<T>(T message) => EventAggregator.Publish(message);

		// The kernel that registered it calls this when it goes away: its subscriptions end.
		public virtual void Dispose() => disposer.Clear();

		bool IStreamOwner.IsAlive => true;
		void IStreamOwner.Own(IDisposable subscription) => disposer.Add(subscription);
	}

	public abstract class SystemServiceMonoBehavior : uFrameComponent, ISystemService
	{
		public virtual void Setup() { }
		public virtual IEnumerator SetupAsync() { yield break; }
		public virtual void Loaded() { }
	}

	public interface ISystemLoader
	{
		void Load();
	}

	// A component below the kernel that registers services (for example plain SystemServices) before setup.
	public class SystemLoader : MonoBehaviour, ISystemLoader
	{
		public IUFrameContainer Container => uFrameKernel.Container;

		public virtual void Load() { }
	}
}
