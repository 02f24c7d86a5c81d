/*
 * Keeps a map obstacle character cycling between waiting, walking to a target, standing there and
 * running home. OnUpdate drives the states, and Runaway, task status callbacks and the win event
 * force the character back home. It waits a random time between waitTimeMin and waitTimeMax, then
 * walks to a target with an open path and stays there. While it stands under the pointer after
 * becoming enabled, it republishes EventObjectMoved every frame. The mover, animator and
 * TaskService are shared with the base classes, and the TaskService is resolved only once the
 * kernel has loaded.
 */
using System.Linq;
using GartaLin;
using GartaLin.Events;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
	public class CharacterObstacle : CharacterMapEntity
    {
        /// <summary>
        /// STAY is the only state from which the obstacle can be scared. RUNAWAY returns to WAITING
        /// when the mover has no target left.
        /// </summary>
        public enum eState
        {
            WAITING,
            MOVE_TO,
            STAY,
            RUNAWAY,
            SCARY
        }

        private eState state;

        /// <summary>
        /// Bounds in seconds for the random delay before each trip. For example, 2 and 5 give a
        /// delay anywhere from 2 to 5.
        /// </summary>
        public float waitTimeMin;
        public float waitTimeMax;
        /// <summary>
        /// Countdown used by both WAITING and SCARY, so each state reloads it before relying on it.
        /// </summary>
        private float waitTime;
        /// <summary>
        /// Fallback destination for Runaway when no homeWaypoint is set, captured at Awake from the
        /// starting position.
        /// </summary>
        private Vector3 homePosition;

        public GameObject homeWaypoint;
        public GameObject target;
        /// <summary>
        /// When non-empty, this takes precedence over target.
        /// </summary>
        public GameObject[] multipleTargets;

        /// <summary>
        /// Set by OnInputEnter and cleared by OnInputExit; OnUpdate reads it to decide whether to
        /// publish EventObjectMoved.
        /// </summary>
        private bool isUnderInput = false;

        private TaskService taskService;

        public override void Awake()
        {
            base.Awake();

            // First delay is drawn here so the character starts in WAITING with a running
            // countdown.
            waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
            homePosition = transform.position;
            var animator = GetComponent<Animator>();

            // A true pause flag freezes the animation at speed 0, and a false flag restores normal
            // speed.
            this.OnEvent<PauseEvent>().Subscribe(x => 
            {
                if (animator != null)
                {
                    if (x.flag)
                    {
                        animator.speed = 0;
                    }
                    else
                    {
                        animator.speed = 1;
                    }
                }
            });

            // Winning the level sends every obstacle home and disables it.
            this.OnEvent<LevelGameWin>().Subscribe(x =>
            {
                Runaway();
            });
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            taskService = uFrame.Kernel.uFrameKernel.Container.Resolve<TaskService>();
        }

        public override void OnInputEnter()
        {
            base.OnInputEnter();

            isUnderInput = true;
        }

        public override void OnInputExit()
        {
            base.OnInputExit();

            isUnderInput = false;
        }


        /// <summary>
        /// Only acts while standing still. The one-second waitTime is counted down by the SCARY
        /// branch of OnUpdate, which then returns to STAY.
        /// </summary>
        private void OnScaryWorker(Vector3 target)
        {
            if (state == eState.STAY)
            {
                state = eState.SCARY;
                mover.LookAt(target);
                GetComponent<Animator>().SetTrigger("scary");
                waitTime = 1f;
            }
        }

        /// <summary>
        /// Shuffles the candidates and returns the first with a valid, unblocked path. It returns
        /// null when none is reachable, even if target is set.
        /// </summary>
        private GameObject GetTarget()
        {
            if(multipleTargets != null && multipleTargets.Length > 0)
            {
                var pathService = uFrame.Kernel.uFrameKernel.Container.Resolve<PathService>();
                var rnd = new System.Random();
                // Sorting by random keys yields a new shuffled order on each call, so the chosen
                // target varies between trips.
                var multTargets = multipleTargets.OrderBy(x => rnd.Next()).ToArray();
                for (var i = 0; i < multTargets.Length; i++)
                {
                    if (pathService.PathIsValidAndUnblockedInclusive(gameObject, multTargets[i]))
                    {
                        return multTargets[i];
                    }
                }
                return null;
            }

            return target;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (state == eState.WAITING)
            {
                waitTime -= Time.deltaTime;
                if (waitTime <= 0)
                {
                    // On a null result the character stays WAITING and draws a fresh delay instead
                    // of moving.
                    var target = GetTarget();
                    if (target != null)
                    {
                        state = eState.MOVE_TO;
                        mover.MoveTo(GetTarget());
                        isEnabled = true;
                    }
                    else
                    {
                        waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
                    }
                }
            }
            else if (state == eState.MOVE_TO)
            {
                // The mover losing its target means arrival. CheckInputEnter then catches a
                // pointer that was already over the obstacle when it arrived.
                if (!mover.IsHaveTarget())
                {
                    state = eState.STAY;
                    isEnabled = true;
                    CheckInputEnter();
                }
            }
            else if (state == eState.RUNAWAY)
            {
                // Once home, it starts a new random wait and the cycle repeats.
                if (!mover.IsHaveTarget())
                {
                    waitTime = UnityEngine.Random.Range(waitTimeMin, waitTimeMax);
                    state = eState.WAITING;
                }
            }
            else if (state == eState.SCARY)
            {
                waitTime -= Time.deltaTime;
                if (waitTime <= 0)
                {
                    state = eState.STAY;
                }
            }

            // Runaway clears isEnabled, so a retreating obstacle stops reporting itself as moved.
            if (isEnabled && isUnderInput)
            {
                Publish(new EventObjectMoved { target = this });
            }
        }

        

        /// <summary>
        /// Prefers the waypoint over the saved homePosition; the RUNAWAY branch of OnUpdate resumes
        /// the cycle on arrival.
        /// </summary>
        public void Runaway()
        {
            state = eState.RUNAWAY;
            if (homeWaypoint == null)
            {
                mover.MoveTo(homePosition);
            }
            else
            {
                mover.MoveTo(homeWaypoint);
            }
            isEnabled = false;
        }

        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);

            // A task aimed at this obstacle stops it where it is. A cancelled task sets waitTime
            // to 0, so the next WAITING update immediately looks for a target.
            if(taskStatus == Task.eTaskStatus.ORDERED || taskStatus == Task.eTaskStatus.PENDING)
            {
                mover.Clear();
                state = eState.STAY;
            }
            else if(taskStatus == Task.eTaskStatus.CANCELLED)
            {
                state = eState.WAITING;
                waitTime = 0;
            }
        }

        /// <summary>
        /// A finished task drives the obstacle home like a win does.
        /// </summary>
        public override void OnTaskFinished()
        {
            Runaway();
        }

        void ScaryMe()
        {
            Runaway();
        }
    }

}
