// Stand-in for Unity Standard Assets' Blur image effect: keeps `enabled`, blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
		public int iterations = 3;
		public float blurSpread = 0.6f;
	}
}
