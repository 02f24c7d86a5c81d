/*
 * Deactivates its object outside the Unity Editor, so it exists only in editor runs.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class CEElement : MonoBehaviour {

        public void Awake() {
            if (!Application.isEditor) {
                gameObject.SetActive(false);
            }
        }
	}
}
