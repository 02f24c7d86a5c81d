/*
 * Random helpers for a percentage roll and a weighted index pick.
 */
using UnityEngine;

namespace GartaLin.Utils
{
	public class MathfHelper
	{
		public MathfHelper()
		{

		}

		public static bool Chance(float percent)
		{
			// Chance(25) succeeds for rolls below 25 out of 0–100, about a quarter of calls.
			return Random.Range (0f, 100f) < percent;
		}

		public static int SelectIndexByPriorities(float[] priorities)
		{
			float fullPriority = 0;

			for(int i = 0; i < priorities.Length; ++i)
				fullPriority += priorities[i];
			
			// Weights act as ranges laid end to end: with {1, 3} and a roll of 2.5, subtracting 1
			// leaves 1.5 and subtracting 3 leaves -1.5, so index 1 is returned.
			fullPriority = Random.Range(0, fullPriority);

			int index = 0;

			while(fullPriority >= 0 && index < priorities.Length)
			{
				fullPriority -= priorities[index];
				index++;
			}

			return index - 1;
		}
	}
}
