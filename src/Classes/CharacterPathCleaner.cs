/*
 * On each path load, queues a character to clear the blockers on its way to each target. For every
 * target it publishes a path request and reads the result straight after Publish. For each blocker
 * on the route, it queues a walk, a timed "action" animation and a simulated completion on the
 * blocker, then the walk to the target itself. currentTask is set by a queued step so that
 * animator events reach the blocker currently being worked.
 */
using System.Collections.Generic;
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterPathCleaner : CharacterEntity
    {
        public GameObject[] targets;

        /// <summary>
        /// Assigned only when a queued step runs, so animator events before the first blocker find
        /// it unset.
        /// </summary>
        private ITaskTarget currentTask;

        public override void Awake()
        {
            base.Awake();

            this.OnEvent<EventPathLoaded>().Subscribe(x =>
            {
                OnPathLoaded();
            });

        }

        /// <summary>
        /// Forwards animator events to the blocker being worked.
        /// </summary>
        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);

            currentTask.OnWorkerAnimatorEvent(ev);
        }

        /// <summary>
        /// Tasks are pushed in order for target 0's blockers, then target 0, then target 1 and so
        /// on, so blockers are cleared before each walk.
        /// </summary>
        public void OnPathLoaded()
        {
            for (var i = 0; i < targets.Length; i++)
            {
                var req = new PathRequestEvent()
                {
                    from = gameObject,
                    to = targets[i]
                };
                Publish(req);

                // With a null or invalid result no blocker steps are queued, but the walk to the
                // target is still pushed.
                if(req.result != null && req.result.IsValid())
                {
                    List<GameObject> objects = req.result.GetAllBlockerObjects();

                    for(var j = 0;j < objects.Count;j++)
                    {
                        if(objects[j] != null)
                        {
                            // target is declared inside the loop, so each queued closure keeps its
                            // own blocker.
                            var target = objects[j].GetComponent<ITaskTarget>();
                            brain.PushTask(new CharacterTaskMoveTo(objects[j]));
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                currentTask = target;
                            }));
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                GetComponent<Animator>().SetBool("action", true);
                            }));
                            // Work time scales with the blocker's interact count. For example, a
                            // count of 2 gives a timeout of 6.
                            brain.PushTask(new CharacterTaskTimeout(target.GetInteractCount() * 3));
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                GetComponent<Animator>().SetBool("action", false);
                            }));
                            // The blocker is completed only after the animation has been switched
                            // off.
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                (target as ResourceMapEntity).SimulateTaskComplete();
                            }));
                        }
                    }
                }
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            
        }



    }
}
