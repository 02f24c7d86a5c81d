/*
 * Countdown timer that Tick advances by elapsed time, reporting true each time the countdown
 * reaches zero. A positive count limits how often it fires, after which Tick returns true on every
 * call. A negative count never decreases, so it repeats forever.
 */
using UnityEngine;

namespace GartaLin
{
	public class Timer
	{
		float timeout;
		float maxTimeout;

		int count;
		int defaultCount;

		public Timer(float timeout, int count = 1)
		{
			this.timeout = timeout;
			this.count = count;

			this.maxTimeout = timeout;
			this.defaultCount = count;
		}

		public float Progress()
		{
			return 1 - (this.timeout / this.maxTimeout);
		}

		public bool Tick(float dt = -1)
		{
			bool result = false;

			if (dt < 0)
				dt = Time.deltaTime;

			if (count != 0) 
			{
				timeout -= dt;
				
				if (timeout <= 0) 
				{
					// Overshoot carries into the next period: with maxTimeout 1, timeout 0.2 and
					// dt 0.5, timeout becomes -0.3 and then 0.7.
					timeout = maxTimeout + timeout;

					if (count > 0)
						count--;

					result = true;
				}
			} 
			else 
			{
				result = true;
			}

			return result;
		}

		public void Restart(float timeout)
		{
			this.timeout = timeout;
			this.maxTimeout = timeout;
			this.count = defaultCount;
		}

		public float GetRest()
		{
			return timeout;
		}

		public void Append(float time)
		{
			timeout -= time;
		}
	}
}
