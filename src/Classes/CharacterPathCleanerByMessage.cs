/*
 * Works like the timed path cleaner, except that each blocker is held until Skip is called. On
 * path load, for every target it requests a path and queues a walk, animation and wait step for
 * each blocker, then the walk to the target. The wait step ends only when isWaiting turns false.
 * Skip sets it false, and it is called when an EventTaskCreated event names one of the
 * skipTriggers. Each blocker's queued step first resets isWaiting to true, so every blocker needs
 * its own Skip.
 */
using System.Collections.Generic;
using System.Linq;
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterPathCleanerByMessage : CharacterEntity
    {
        /// <summary>
        /// Game objects whose task creation releases the blocker currently being waited on.
        /// </summary>
        public GameObject[] skipTriggers;
        public GameObject[] targets;

        /// <summary>
        /// Shared gate between the queued wait steps and Skip; it is only ever reset by the blocker
        /// steps.
        /// </summary>
        private bool isWaiting = true;

        private ITaskTarget currentTask;

        public override void Awake()
        {
            base.Awake();

            var animator = GetComponent<Animator>();

            // A true pause flag freezes the animation and a false flag restores normal speed.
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

            this.OnEvent<EventPathLoaded>().Subscribe(x =>
            {
                OnPathLoaded();
            });

            if(skipTriggers != null && skipTriggers.Length > 0)
            {
                for(var i = 0;i < skipTriggers.Length;i++)
                {
                    // Copied into a local because the for loop's i is shared by all iterations,
                    // and each filter must compare against its own trigger.
                    var skipTrigger = skipTriggers[i];
                    this.OnEvent<EventTaskCreated>().Where(x => x.target.GetGameObject() == skipTrigger).Subscribe(x =>
                    {
                        Skip();
                    });
                }
            }
        }
        

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);

            // Sends animator events to the blocker set by the most recently run queued step.
            currentTask.OnWorkerAnimatorEvent(ev);
        }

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

                // An empty or invalid path queues no blocker steps, and only the walk to the
                // target follows.
                if (req.result != null && req.result.IsValid())
                {
                    List<GameObject> objects = req.result.GetAllBlockerObjects();

                    for (var j = 0; j < objects.Count; j++)
                    {
                        if (objects[j] != null)
                        {
                            var target = objects[j].GetComponent<ITaskTarget>();
                            brain.PushTask(new CharacterTaskMoveTo(objects[j]));
                            // Resetting the gate here discards any Skip that arrived before the
                            // character reached this blocker.
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                isWaiting = true;
                                currentTask = target;
                            }));
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                GetComponent<Animator>().SetBool("action", true);
                            }));
                            // Holds the brain, with the action animation running, until Skip opens
                            // the gate.
                            brain.PushTask(new CharacterTaskWaitCondition(x => 
                            {
                                return !isWaiting;
                            }));
                            brain.PushTask(new CharacterFunctionTask(x =>
                            {
                                GetComponent<Animator>().SetBool("action", false);
                            }));
                            // Completion is simulated after the animation stops, whatever
                            // triggered the Skip.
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

        /// <summary>
        /// Releases the current wait step; calling it when nothing waits only affects the next
        /// blocker if its reset has not run yet.
        /// </summary>
        public void Skip()
        {
            isWaiting = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

        }



    }
}
