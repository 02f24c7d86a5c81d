// Stand-in for uFrame's event aggregator (uFrame is not available here): one System.Reactive subject per event type.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UniRx;

namespace uFrame.Kernel
{
	public interface IEventAggregator
	{
		ObservableStream<T> GetEvent<T>();
		void Publish(object message);
	}

	public class EventAggregator : IEventAggregator
	{
		sealed class Channel
		{
			public Type Type;
			public object Subject;
			public Action<object> Deliver;
		}

		readonly List<Channel> channels = new List<Channel>();

		public ObservableStream<T> GetEvent<T>()
		{
			foreach (var channel in channels)
				if (channel.Type == typeof(T)) return new ObservableStream<T>((Subject<T>)channel.Subject);
			var subject = new Subject<T>();
			channels.Add(new Channel { Type = typeof(T), Subject = subject, Deliver = m => subject.OnNext((T)m) });
			return new ObservableStream<T>(subject);
		}

		// Synchronous: every subscriber of the message's type (or of a type it derives from) has run when this returns.
		public void Publish(object message)
		{
			if (message == null) return;
			var type = message.GetType();
			foreach (var channel in channels.ToArray())
				if (channel.Type.IsAssignableFrom(type)) channel.Deliver(message);
		}
	}
}
