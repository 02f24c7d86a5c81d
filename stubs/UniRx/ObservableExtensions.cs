// Stand-in for UniRx's ObservableExtensions.Subscribe (UniRx is not available here); hands on to System.Reactive's observer.
using System;

namespace UniRx
{
	public static class ObservableExtensions
	{
		// On ObservableStream<T>, not System.IObservable<T>: where System.Reactive's own extensions are visible too, this one is the better match.
		public static IDisposable Subscribe<T>(this ObservableStream<T> source, Action<T> onNext)
		{
			return source.Subscribe(System.Reactive.Observer.Create(onNext));
		}
	}
}
