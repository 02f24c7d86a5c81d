// Stand-in for UnityEngine's coroutines and yield instructions, with the scheduler that the frame loop runs (Unity engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Child }
		internal Wait wait;
		internal int frame;
		internal float resumeAt;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more) { Finish(c); return; }
			var y = c.routine.Current;
			c.frame = Time.frameCount;
			// Unity also waits on other instructions, such as an AsyncOperation until it completes
			// or WaitForFixedUpdate until the physics step. Here any value not tested below, null
			// included, resumes after one frame.
			if (y is WaitForSeconds) { c.wait = Coroutine.Wait.Seconds; c.resumeAt = Time.time + ((WaitForSeconds)y).seconds; }
			else if (y is WaitForEndOfFrame) c.wait = Coroutine.Wait.EndOfFrame;
			else if (y is Coroutine) WaitFor(c, (Coroutine)y);
			else if (y is IEnumerator) WaitFor(c, Start(c.owner, (IEnumerator)y, null));
			else c.wait = Coroutine.Wait.NextFrame;
		}

		static void WaitFor(Coroutine c, Coroutine child)
		{
			if (child.done) { c.wait = Coroutine.Wait.NextFrame; return; }
			c.wait = Coroutine.Wait.Child;
			child.waiters.Add(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (var w in c.waiters.ToArray())
				if (!w.done && w.wait == Coroutine.Wait.Child) Step(w);
			c.waiters.Clear();
		}

		// endOfFrame: resumes the WaitForEndOfFrame ones; otherwise the ones waiting a frame or seconds.
		internal static void Run(bool endOfFrame)
		{
			foreach (var c in running.ToArray())
			{
				if (c.done) continue;
				bool go;
				switch (c.wait)
				{
					case Coroutine.Wait.EndOfFrame: go = endOfFrame; break;
					case Coroutine.Wait.NextFrame: go = !endOfFrame && c.frame < Time.frameCount; break;
					case Coroutine.Wait.Seconds: go = !endOfFrame && c.frame < Time.frameCount && Time.time >= c.resumeAt - 1e-5f; break;
					default: go = false; break;
				}
				if (go) Step(c);
			}
		}

		static void Stop(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in running.Where(x => x.owner == (object)owner && which(x)).ToArray()) Stop(c);
		}

		internal static void Clear()
		{
			foreach (var c in running) c.done = true;
			running.Clear();
		}
	}
}
