// Stand-in for uFrame's uFrameComponent (uFrame is not available here).
using System;
using System.Collections;
using System.Reactive.Disposables;
using UniRx;
using UnityEngine;

namespace uFrame.Kernel
{
	public class uFrameComponent : MonoBehaviour, IStreamOwner
	{
		CompositeDisposable disposer;

		// Subscriptions made through OnEvent end when this component is destroyed.
		public ObservableStream<T> OnEvent<T>() => uFrameKernel.EventAggregator.GetEvent<T>().OwnedBy(this);
		public void Publish<T>(T message) => uFrameKernel.EventAggregator.Publish(message);

		protected virtual IEnumerator Start()
		{
			while (!uFrameKernel.IsKernelLoaded) yield return null;
			KernelLoaded();
		}

		public virtual void KernelLoaded() { }

		protected virtual void OnDestroy()
		{
			disposer?.Dispose();
			disposer = null;
		}

		bool IStreamOwner.IsAlive => this != null;

		void IStreamOwner.Own(IDisposable subscription)
		{
			(disposer ?? (disposer = new CompositeDisposable())).Add(subscription);
		}
	}
}
