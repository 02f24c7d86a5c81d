/*
 * Holds an Inspector-set audio name and has no behaviour of its own.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class BackgroundAudio : MonoBehaviour {

		public string audioName;

	}
}
