/*
 * Default mover target that is already complete, sits at the origin and does nothing on
 * completion, for subclasses to override.
 */
using UnityEngine;

namespace GartaLin
{
	public class MoverTarget {

		public virtual bool IsComplete (Vector3 position) {
            return true;
        }

        public virtual Vector3 GetPosition() {
            return Vector3.zero;
        }

        public virtual void Complete(Mover mover) {

        }
    }
}
