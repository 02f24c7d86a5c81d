// Stand-in for UniRx's observables (UniRx is not available here): a stream that hands on to System.Reactive underneath.
using System;
using System.Reactive.Disposables;

namespace UniRx
{
	// Who a subscription belongs to: it is dropped when the owner is gone (uFrame components, services).
	internal interface IStreamOwner
	{
		bool IsAlive { get; }
		void Own(IDisposable subscription);
	}

	// What UniRx's operators return. The game only chains Where/Subscribe on it; being its own type keeps
	// those calls from clashing with System.Reactive's extensions on System.IObservable<T>.
	public sealed class ObservableStream<T> : IObservable<T>
	{
		readonly IObservable<T> source;
		readonly IStreamOwner owner;

		public ObservableStream(IObservable<T> source) : this(source, null) { }

		internal ObservableStream(IObservable<T> source, IStreamOwner owner)
		{
			this.source = source ?? throw new ArgumentNullException(nameof(source));
			this.owner = owner;
		}

		internal IObservable<T> Source => source;
		internal IStreamOwner Owner => owner;

		internal ObservableStream<T> OwnedBy(IStreamOwner newOwner) => new ObservableStream<T>(source, newOwner);

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (observer == null) throw new ArgumentNullException(nameof(observer));
			if (owner == null) return source.Subscribe(observer);
			var guard = new OwnedObserver(observer, owner);
			guard.Link = source.Subscribe(guard);
			owner.Own(guard);
			return guard;
		}

		// Delivers only while the owner lives; drops the subscription once the owner is gone.
		sealed class OwnedObserver : IObserver<T>, IDisposable
		{
			readonly IObserver<T> inner;
			readonly IStreamOwner owner;
			readonly SingleAssignmentDisposable link = new SingleAssignmentDisposable();
			bool disposed;

			public OwnedObserver(IObserver<T> inner, IStreamOwner owner) { this.inner = inner; this.owner = owner; }

			public IDisposable Link { set { link.Disposable = value; } }

			bool Pass()
			{
				if (disposed) return false;
				if (owner.IsAlive) return true;
				Dispose();
				return false;
			}

			public void OnNext(T value) { if (Pass()) inner.OnNext(value); }
			public void OnError(Exception error) { if (Pass()) inner.OnError(error); }
			public void OnCompleted() { if (Pass()) inner.OnCompleted(); }
			public void Dispose() { disposed = true; link.Dispose(); }
		}
	}
}
