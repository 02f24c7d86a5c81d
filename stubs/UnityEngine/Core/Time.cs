// Stand-in for UnityEngine's Time, advanced by EngineLoop.Frame (Unity engine is not available here).
namespace UnityEngine
{
	public class Time
	{
		static double gameTime, realTime;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get { return (float)gameTime; } }
		public static float unscaledTime { get { return (float)realTime; } }
		/// <summary>
		/// Sums the steps passed to Advance, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)realTime; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			gameTime += deltaTime;
			realTime += dt;
		}

		internal static void Reset()
		{
			gameTime = realTime = 0;
			deltaTime = unscaledDeltaTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
