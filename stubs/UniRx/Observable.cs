// Stand-in for UniRx's Observable operators (UniRx is not available here).
using System;

namespace UniRx
{
	public static class Observable
	{
		public static ObservableStream<T> Where<T>(this ObservableStream<T> source, Func<T, bool> predicate)
		{
			if (predicate == null) throw new ArgumentNullException(nameof(predicate));
			return new ObservableStream<T>(new WhereObservable<T>(source.Source, predicate), source.Owner);
		}

		sealed class WhereObservable<T> : IObservable<T>
		{
			readonly IObservable<T> source;
			readonly Func<T, bool> predicate;

			public WhereObservable(IObservable<T> source, Func<T, bool> predicate) { this.source = source; this.predicate = predicate; }

			public IDisposable Subscribe(IObserver<T> observer)
			{
				return source.Subscribe(new Filter(observer, predicate));
			}

			sealed class Filter : IObserver<T>
			{
				readonly IObserver<T> inner;
				readonly Func<T, bool> predicate;

				public Filter(IObserver<T> inner, Func<T, bool> predicate) { this.inner = inner; this.predicate = predicate; }

				/// <summary>
				/// A predicate that throws escapes OnNext here, while UniRx passes the exception to
				/// OnError.
				/// </summary>
				public void OnNext(T value) { if (predicate(value)) inner.OnNext(value); }
				public void OnError(Exception error) { inner.OnError(error); }
				public void OnCompleted() { inner.OnCompleted(); }
			}
		}
	}
}
