/*
 * Desynchronises animated objects: Awake picks a playback speed within speedRandomAmount of 1
 * (0.85 to 1.15 by default), and Start jumps the current state to a random point.
 */
using UnityEngine;

namespace GartaLin.Components {
    public class AnimatorRandomStartSpeed : MonoBehaviour {
        public float maxRandomTime = 3.0f;
        public float speedRandomAmount = 0.15f;

        public void Awake() {
            Animator animator = GetComponent<Animator>();
            animator.speed = Random.Range(1f - speedRandomAmount, 1f + speedRandomAmount);
        }

        void Start() {
            Animator animator = GetComponent<Animator>();
            animator.ForceStateNormalizedTime(Random.Range(0.0f, 1.0f));
        }
    }
}
