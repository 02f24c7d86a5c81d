/*
 * Draws the named editor gizmo icon at the object's position whenever gizmoIcon is set.
 */
using UnityEngine;

namespace GartaLin.Components
{
	public class GizmoIcon : MonoBehaviour {

		public string 			gizmoIcon;

		public void OnDrawGizmos () {
			if (!string.IsNullOrEmpty(gizmoIcon)) {
				Gizmos.DrawIcon (transform.position, gizmoIcon);
			}
		}

	}
}
