/*
 * Moves its object in a straight line, at speed units per second, toward a target or one of a
 * MapEntity's entry points, keeping its own z.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class Mover3D : MonoBehaviour
    {
        public float speed = 1f;

        private Vector3 destination;
        private bool isHaveTarget;

        public void MoveTo(GameObject target, int slot)
        {
            // Clearing first stops any current move even when the new target is null.
            isHaveTarget = false;
            if (target == null) return;

            var entity = target.GetComponent<MapEntity>();
            // A negative slot, or a target without MapEntity, means the target's own position.
            destination = entity != null && slot >= 0 ? entity.GetEntryPoint(slot) : target.transform.position;
            isHaveTarget = true;
        }

        void Update()
        {
            if (!isHaveTarget) return;

            var position = transform.position;
            // Matching z keeps the move in the plane, so the 2D arrival check can succeed.
            destination.z = position.z;
            transform.position = Vector3.MoveTowards(position, destination, speed * Time.deltaTime);
            if (Vector2.Distance(transform.position, destination) < 1e-3f)
            {
                isHaveTarget = false;
            }
        }
    }
}
