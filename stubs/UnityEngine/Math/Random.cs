// Stand-in for UnityEngine's Random (Unity engine is not available here).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		// int: max exclusive (returns min when max <= min); float: both ends inclusive.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
	}
}
