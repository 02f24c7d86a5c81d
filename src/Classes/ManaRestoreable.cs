/*
 * A map resource that cycles through BROKEN, READY and RESTORE. Finishing a task on a BROKEN one
 * repairs it: its level rises, its config reloads and it turns READY. Finishing a task on a READY
 * one pays points and score and starts a restoreTime countdown in RESTORE. OnUpdate runs the
 * countdown, updates the progress bar and the visuals, then returns it to READY with effects and
 * sound. Child transforms are the visuals: the last is broken, the second-last ready, and the rest
 * are restore frames that SetState picks by progress.
 */
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class ManaRestoreable : ResourceMapEntity
    {
        public int points = 10;
        public SimplebarService simplebarService;
        public string fxRestore;
        public string onRestoreFXEffect;
        public bool fxRestorePunch;
        public bool isStealable;
        public string readyClip;

        public GameObject ravenPosition;

        public enum eState
        {
            BROKEN = 0,
            READY = 1,
            RESTORE = 2
        }

        public eState state;

        private Transform[] stateTransforms;
        private float timeout;
        public int level = 0;
        private bool isStealingNow;

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // Key is id, "__", then the level; overrideLevel 0 or above replaces the level, so
            // level 2 gives id + "__2".
            return id + "__" + (overrideLevel > -1 ? overrideLevel : level);
        }

        /// <summary>
        /// While set, IsWorkAvailable returns false.
        /// </summary>
        public void SetStealing(bool isStealingNow)
        {
            this.isStealingNow = isStealingNow;
        }

        public bool IsStealable()
        {
            return isStealable;
        }

        public Vector3 GetRavenPosition()
        {
            return ravenPosition != null ? ravenPosition.transform.position : transform.position;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            simplebarService = uFrameKernel.Container.Resolve<SimplebarService>();

            // States are collected before SetState, which indexes stateTransforms.
            InitializeStates();

            // A level above 0 means already repaired, so the object starts READY; level 0 keeps
            // the serialized state.
            if (level > 0)
            {
                state = eState.READY;
            }

            SetState();
        }

        public virtual void InitializeStates()
        {
            var list = new List<Transform>();
            // Every child becomes a state frame and starts hidden.
            for (var i = 0; i < transform.childCount; i ++)
            {
                var child = transform.GetChild(i);
                list.Add(child);
                list[i].gameObject.SetActive(false);
            }

            stateTransforms = list.ToArray();
        }

        public virtual void SetState()
        {
            if (state == eState.BROKEN)
            {
                for (var i = 0; i < stateTransforms.Length; i++)
                {
                    // Broken shows only the last child.
                    stateTransforms[i].gameObject.SetActive(i == stateTransforms.Length - 1);
                }
            }
            else if (state == eState.READY)
            {
                Publish(new HideSimplebarCmd { target = this });
                for (var i = 0; i < stateTransforms.Length; i++)
                {
                    // Ready shows only the second-last child; a restore effect is stopped and the
                    // frame counter reset.
                    stateTransforms[i].gameObject.SetActive(i == stateTransforms.Length - 2);
                }

                if (!string.IsNullOrEmpty(onRestoreFXEffect) && started)
                {
                    Publish(new StopFxCmd {owner = this});
                    started = false;
                }

                index = 0;
            }
            else if (state == eState.RESTORE)
            {
                simplebarService.Show(this);
                if (stateTransforms == null)
                {
                    Debug.LogError("Transforms is null for: " + name);
                }
                // Progress is 1 − timeout/restoreTime, clamped to 0..1; a restoreTime of 0 or less
                // is replaced by 0.01.
                var progress = Mathf.Clamp01(1f - timeout/(restoreTime > 0 ? restoreTime : 0.01f));
                // Only the first Length − 2 children are used as frames. With 6 children and
                // progress 0.4, round(3 × 0.4) = 1.
                var stateIdx = Mathf.RoundToInt((stateTransforms.Length - 3) * progress);
                for (var i = 0; i < stateTransforms.Length; i++)
                {
                    var needEnable = i == stateIdx;
                    if (stateTransforms[i].gameObject.activeSelf != needEnable)
                    {
                        stateTransforms[i].gameObject.SetActive(needEnable);
                    }
                }
                // index counts SetState calls while frame 1 is showing; after more than 10 of them
                // the restore effect starts once.
                if (stateIdx == 1)
                {
                    index ++;
                }

                if (!string.IsNullOrEmpty(onRestoreFXEffect) && !started && stateIdx == 1 && index > 10)
                {
                    Publish(new PlayFXCmd
                    {
                        fxName = onRestoreFXEffect,
                        timeout = 0f,
                        owner = this,
                        position = transform.position
                    });
                    started = true;
                    index = 0;
                }
            }
        }

        private int index;
        private bool started;

        public override void OnUpdate()
        {
            base.OnUpdate();
            // timeout is above zero only during RESTORE.
            if (timeout > 0)
            {
                timeout -= Time.deltaTime;
                // Dropping below zero ends the restore: hide the bar, play the effects and punch,
                // go READY, play the clip and recheck hover.
                if (timeout < 0f)
                {
                    Publish(new HideSimplebarCmd { target = this });
                    if (!string.IsNullOrEmpty(fxRestore))
                    {
                        Publish(new PlayFXCmd { fxName = fxRestore, position = GetFXPosition(), owner = this });
                    }

                    if (fxRestorePunch)
                    {
                        iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one*0.1f));
                        gameObject.SendMessage("PunchHighlight");
                    }

                    state = eState.READY;
                    SetState();

                    if (!string.IsNullOrEmpty(readyClip))
                    {
                        SoundManager.GetInstance().PlaySound(transform.position, readyClip);    
                    }
                    CheckInputEnter();
                }
                else
                {
                    // With restoreTime 10 and 4 seconds left, the bar shows 0.6.
                    simplebarService.UpdateProgress(this, 1f - timeout/restoreTime);
                    SetState();
                }
            }
        }

        public override bool IsWorkAvailable()
        {
            // Work is offered only when READY or BROKEN, the base allows it and no theft is in
            // progress.
            return (state == eState.READY || state == eState.BROKEN) && base.IsWorkAvailable() &&
                   !isStealingNow;
        }

        public override void OnInputEnter()
        {
            // Hover also passes through while disabled if eventOnDisabled is set.
            if (IsWorkAvailable() || (!isEnabled && eventOnDisabled))
            {
                base.OnInputEnter();
            }
        }

        public override void OnInputExit()
        {
            base.OnInputExit();
        }

        public override void OnInputDown()
        {
            // Clicks are ignored during RESTORE.
            if (state == eState.READY || state == eState.BROKEN)
            {
                base.OnInputDown();
            }
        }

        public override void OnTaskFinished()
        {
            if (state == eState.BROKEN)
            {
                // Clearing _config before LoadConfig makes it read the new level's key.
                level++;
                _config = null;
                LoadConfig();

                state = eState.READY;
                SetState();
                Publish(new AchievementCounterEvent() { count = 1, ev = "FIX_MANA" });
                Publish(new GoalEventCmd { ev = "TASK_FINISHED", data = new object[] { guid } });
            }
            else
            {
                Publish(new PushPointsEvent() { points = points });
                Publish(new PushScoreCmd { score = score });
                state = eState.RESTORE;
                timeout = restoreTime;
                SetState();
            }

            // The FSM is notified in both branches.
            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TAKE");
            }
            // Hover is rechecked because availability may have changed.
            CheckInputEnter();
        }
    }
}
