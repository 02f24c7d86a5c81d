/*
 * Makes an object hover. Each frame, every direct child bobs up and down around the local position
 * it had when the kernel loaded. The motion is a sine of height 0.1 at 2 radians per second, one
 * cycle about every 3.1 seconds.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceMapEntityFlying : ResourceMapEntity
    {
        private const float c_fly_height = 0.1f;
        private const float c_fly_speed = 2f;

        private Transform[] parts = new Transform[0];
        private Vector3[] partPositions = new Vector3[0];
        private float flyTime;

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            parts = new Transform[transform.childCount];
            partPositions = new Vector3[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = transform.GetChild(i);
                partPositions[i] = parts[i].localPosition;
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            flyTime += Time.deltaTime;
            var offset = Vector3.up * Mathf.Sin(flyTime * c_fly_speed) * c_fly_height;
            for (int i = 0; i < parts.Length; i++)
            {
                // Offsets are applied to the stored positions, not the current ones, so the motion
                // never drifts.
                parts[i].localPosition = partPositions[i] + offset;
            }
        }
    }
}
