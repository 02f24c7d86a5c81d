/*
 * Patrols between random targets until the trigger object goes inactive or isForceTriggerActivated
 * is set, then stops patrolling. Update picks the next patrol target whenever patrolMode is on,
 * the mover is idle and the timer ticks. The queued brain steps end the patrol by clearing
 * patrolMode and disabling any ScaryCollider. Depending on deathOnInteract, the character then
 * either plays a death sequence and deactivates or walks to exitTarget.
 */
using System.Collections;
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
	class CharacterPatrolRunaway : CharacterEntity
    {

        public GameObject[] patrolTargets;
        public GameObject exitTarget;

        public GameObject trigger;
        /// <summary>
        /// Lets the stop condition pass even while the trigger is still active.
        /// </summary>
        public bool isForceTriggerActivated;

        public float skipTime;
        private Timer timer;

        public float patrolTimeout = 10f;

        /// <summary>
        /// Effect played at the start of the death sequence; an empty name skips the effect and its
        /// half-second delay.
        /// </summary>
        public string fx = "fx-stone-trail";
        public bool deathOnInteract = true;

        private bool patrolMode = true;
        /// <summary>
        /// -1 means no target has been picked yet, so the first pick always differs and starts a
        /// move.
        /// </summary>
        private int patrolTarget = -1;


        public override void Awake()
        {
            base.Awake();

            timer = new Timer(patrolTimeout, -1);
            timer.Append(skipTime);
        }

        private void StopPatrol()
        {
            patrolMode = false;
        }
        
        public override void KernelLoaded()
        {
            base.KernelLoaded();

            brain.PushTask(new CharacterTaskWaitCondition(x => 
            {
                return !trigger.activeSelf || isForceTriggerActivated;
            }));
            // Without an exitTarget, there is no wait for a path.
            if(exitTarget != null)
            {
                brain.PushTask(new CharacterTaskWaitForPath(exitTarget));
            }
            brain.PushTask(new CharacterFunctionTask(x => 
            {
                StopPatrol();
            }));
            brain.PushTask(new CharacterFunctionTask(x =>
            {
                var sc = GetComponent<ScaryCollider>();
                if(sc != null)
                {
                    sc.enabled = false;
                }

            }));

            // The non-death branch moves to exitTarget.
            if(deathOnInteract)
            {
                brain.PushTask(new CharacterFunctionTask(x =>
                {
                    StartCoroutine(_Exploding());
                }));
            }
            else
            {
                brain.PushTask(new CharacterTaskMoveTo(exitTarget));
            }
        }

        IEnumerator _Exploding()
        {
            // Stops any patrol move still in progress so the death sequence plays in place.
            mover.Clear();

            if (!string.IsNullOrEmpty(fx))
            {
                Publish(new PlayFXCmd() { fxName = fx, position = transform.position });

                yield return new WaitForSeconds(0.5f);
            }

            GetComponent<Animator>().SetBool("death", true);
            // Gives the death animation 1.5 seconds before the fade begins.
            yield return new WaitForSeconds(1.5f);

            SpriteRenderer renderer = GetComponent<SpriteRenderer>();
            float t = 1f;
            // Alpha starts at 1 and drops by each frame's delta, so the fade lasts about one
            // second before the object is deactivated.
            while (t > 0f)
            {
                t -= Time.deltaTime;
                renderer.color = new Color(1f, 1f, 1f, t);
                yield return null;
            }

            gameObject.SetActive(false);
        }

        public override void Update()
        {
            base.Update();

            // Only asks the timer for a tick while patrolling with an idle mover.
            if (patrolMode && !mover.IsMoving() && timer.Tick())
            {
                // The integer overload excludes the upper bound, so with 4 targets the result is 0
                // to 3.
                var newPatrolTarget = Random.Range(0, patrolTargets.Length);
                // A repeated index is skipped, and that tick passes without a move.
                if(newPatrolTarget != patrolTarget)
                {
                    patrolTarget = newPatrolTarget;
                    mover.MoveTo(patrolTargets[patrolTarget]);
                }
            }

        }
    }

}
