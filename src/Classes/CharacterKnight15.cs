/*
 * Scripted character whose route is built when EventPathLoaded arrives. It faces down, swings and
 * knocks its cap away, then for each target works through every object blocking the path to it
 * before walking there. Work on a blocker is held open by isWaiting, which only Skip clears, and
 * meanwhile the blocker in currentTask receives the knight's animator events. Each blocker is
 * finished with SimulateTaskComplete.
 */
#region usings

using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using GartaLin.Services;
using UnityEngine.Events;
using GartaLin.Classes.CharacterActions;

#endregion


namespace GartaLin.Classes
{

    public class CharacterKnight15 : CharacterEntity
    {
        public GameObject[] targets;
        public GameObject cap;

        ITaskTarget currentTask;

        bool isWaiting = true;
        public CharacterKnight15()
        {
        }

        public override void Awake()
        {
            //All Awake logic should occurr in here... Do not forget to call the base.Awake() first!
            base.Awake();
            this.OnEvent<EventPathLoaded>()
                .Subscribe(x =>
                {
                    OnPathLoaded();
                });
        }

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);
            if (currentTask != null)
                currentTask.OnWorkerAnimatorEvent(ev);
        }



        /// <summary>
        /// Plays the explosion sound and the hit effect at the cap, hides the cap and shakes the
        /// camera.
        /// </summary>
        public void Hit()
        {
            SoundManager.GetInstance().PlaySound("explosion_3", false);
            Publish(new PlayFXCmd() { position = cap.transform.position, fxName = "fx-barrier-big-hit" });

            cap.gameObject.SetActive(false);
            iTween.ShakePosition(Camera.main.gameObject, Vector3.one * 0.2f, 0.3f);
        }

        public void OnPathLoaded()
        {
            mover.LookAt(this.transform.position + Vector3.down);

            // Pauses: 0.8 s before the action, 1 s to the hit, and 0.3 s before it stops.
            brain.PushTask(new CharacterTaskTimeout(0.80f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                base.GetComponent<Animator>().SetBool("action", true);
            }));
            brain.PushTask(new CharacterTaskTimeout(1f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                Hit();
            }));
            brain.PushTask(new CharacterTaskTimeout(0.3f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                base.GetComponent<Animator>().SetBool("action", false);
            }));


            for (int i = 0; i < targets.Length; i++)
            {
                // All paths are requested now, from the knight's current position rather than from
                // the previous target. Blocked paths still count as long as they are valid.
                PathRequestEvent e = new PathRequestEvent() { from = this.gameObject, to = targets[i] };
                this.Publish(e);
                if (e.result != null && e.result.IsValid())
                {
                    List<GameObject> blockers = e.result.GetAllBlockerObjects();
                    for (int k = 0; k < blockers.Count; k++)
                    {
                        if (blockers[k] != null)
                        {
                            // blocker is declared inside the loop, so each pushed closure keeps
                            // its own blocker.
                            ITaskTarget blocker = blockers[k].GetComponent<ITaskTarget>();
                            brain.PushTask(new CharacterTaskMoveTo(blockers[k], 0));

                                brain.PushTask(new CharacterFunctionTask((x) =>
                                {
                                    // isWaiting is set to true right before the wait, so a Skip
                                    // that came earlier has no effect on this blocker.
                                    isWaiting = true;
                                    currentTask = blocker;
                                }));

                                brain.PushTask(new CharacterFunctionTask((x) =>
                                {
                                    GetComponent<Animator>().SetBool("action", true);
                                }));

                                brain.PushTask(new CharacterTaskWaitCondition((x) =>
                                {
                                    return !isWaiting;
                                }));

                                brain.PushTask(new CharacterFunctionTask((x) =>
                                {
                                    GetComponent<Animator>().SetBool("action", false);
                                }));

                                // The blocker is completed only after the action animation has
                                // stopped.
                                brain.PushTask(new CharacterFunctionTask((x) =>
                                {
                                    (blocker as ResourceMapEntity).SimulateTaskComplete();
                                }));
                        }


                    }
                }

                brain.PushTask(new CharacterTaskMoveTo(targets[i], 0));             
            }

        }




        /// <summary>
        /// Releases the current wait on a blocker; currentTask still points at that blocker
        /// afterwards.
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
