// Stand-in for Unity Standard Assets' Blur image effect: keeps `enabled`, blurs nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Blur : MonoBehaviour
	{
	}
}
