/*
 * Shakes the object on request at most once per maxTimeout seconds, using the countdown to ignore
 * repeated requests.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class CameraShaker : MonoBehaviour {

		private float timeout;

		public float maxTimeout = 3f;

		public void Shake () {
			if (timeout <= 0f) {
				iTween.ShakePosition(gameObject, Vector3.one * 0.1f, 0.5f);
				timeout = maxTimeout;
			}
		}

		public void Update () {
			if (timeout > 0f) {
				timeout -= Time.deltaTime;
			}
		}
	}
}
