/*
 * Map resource that can be taken once and then refills over time. While in READY it accepts work.
 * When its task finishes it awards score and switches to RESTORE, with timeout set to restoreTime.
 * OnUpdate counts the timeout down, driving both the simplebar progress and the child objects used
 * as visual stages. When the timeout passes zero the resource returns to READY with optional FX, a
 * punch and a sound. An INSTANT_RESTORE spell cuts the remaining wait to 0.01 seconds.
 */
using System;
using System.Collections.Generic;
using GartaLin.Services;
using UnityEngine;
using UniRx;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class ResourceRestoreable : ResourceMapEntity
    {
        /// <summary>
        /// READY means the resource accepts work; RESTORE means it was taken and the refill
        /// countdown is running.
        /// </summary>
        public enum eState
        {
            [Tooltip("Ожидание ресурса")]
            READY = 0,
            [Tooltip("Ресурс забран")]
            RESTORE = 1
        }

        public SimplebarService simplebarService;

        [Tooltip("FX on take resource")]
        public string fxRestore;
        public string onRestoreFXEffect;
        public bool fxRestorePunch = false;
        public bool isStealable = false;
        public string readyClip;
        public GameObject ravenPosition;


        /// <summary>
        /// While true, IsWorkAvailable reports false even in READY, so no worker can take the
        /// resource during a steal.
        /// </summary>
        public  void SetStealing(bool isStealingNow) {
            this.isStealingNow = isStealingNow;
        }

        public eState state = eState.READY;
        /// <summary>
        /// Direct children of this object: the last one is the ready look, and the ones before it
        /// are refill stages chosen by progress.
        /// </summary>
        private Transform[] stateTransforms;
        /// <summary>
        /// Seconds left in RESTORE; OnUpdate does nothing while this is zero or below.
        /// </summary>
        private float timeout = 0;
        private bool isStealingNow = false;
      

        public bool IsStealable() {
            return isStealable;

        }

        /// <summary>
        /// Falls back to this object's own position when no ravenPosition object is assigned.
        /// </summary>
        public Vector3 GetRavenPosition() {
            return ravenPosition != null ? ravenPosition.transform.position : transform.position;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // The restore FX plays for every INSTANT_RESTORE spell, but only a resource in RESTORE
            // has its wait shortened, so the next OnUpdate finishes the refill.
            this.OnEvent<OnSpellStartedEvent>().Subscribe(mEvent =>
            {
                if (mEvent.spellType == eSpellType.INSTANT_RESTORE)
                {
                    Publish(new PlayFXCmd { fxName = "fx-spell-restore", position = GetFXPosition() });
                    if (state == eState.RESTORE)
                    {
                        this.timeout = 0.01f;
                    }
                }
            });
            // SetState calls simplebarService.Show in RESTORE, so the service is resolved before
            // the first SetState.
            this.simplebarService = uFrameKernel.Container.Resolve<SimplebarService>();
            // InitializeStates must run before SetState, because SetState indexes stateTransforms.
            this.InitializeStates();
            this.SetState();
        }
        public virtual void InitializeStates()
        {
            // Gathers every direct child in hierarchy order and hides each one; SetState then
            // decides which single child is shown.
            List<Transform> transformList = new List<Transform>();
            for (int index = 0; index < this.transform.childCount; ++index)
            {
                Transform child = this.transform.GetChild(index);
                transformList.Add(child);
                transformList[index].gameObject.SetActive(false);
            }
            this.stateTransforms = transformList.ToArray();
        }
        public virtual void SetState()
        {
            if (this.state == eState.READY)
            {
                Publish(new HideSimplebarCmd { target = this });
                for (int index = 0; index < this.stateTransforms.Length; ++index)
                {
                    // In READY only the last child is active, e.g. child 3 of 4.
                    this.stateTransforms[index].gameObject.SetActive(index == this.stateTransforms.Length - 1);
                }
                // The looping restore FX is stopped only if it was started, and started is cleared
                // so it can start again on the next refill.
                if (!string.IsNullOrEmpty(this.onRestoreFXEffect) && this.started)
                {
                    Publish(new StopFxCmd { owner = this });
                    this.started = false;
                }
                this.index = 0;
            }
            else
            {
                this.simplebarService.Show(this);
                if (this.stateTransforms == null)
                {
                    Debug.LogError("Transforms is null for: " + this.name);
                }
                // Fraction of the refill done, kept in 0..1, with 0.01 used as divisor when
                // restoreTime is zero. Example: restoreTime 10 and timeout 5 give 0.5; with 4
                // children stateIndex = round(2 * 0.5) = 1, so child 1 of the stage children 0..2
                // is shown.
                float progress = Mathf.Clamp01(1f - this.timeout / (this.restoreTime > 0f ? this.restoreTime : 0.01f));
                int stateIndex = Mathf.RoundToInt((this.stateTransforms.Length - 2) * progress);
                for (int index = 0; index < this.stateTransforms.Length; ++index)
                {
                    bool isActive = index == stateIndex;
                    if (this.stateTransforms[index].gameObject.activeSelf != isActive)
                        this.stateTransforms[index].gameObject.SetActive(isActive);
                }
                // Counts SetState calls made while stage 1 is shown, which is one per frame during
                // the countdown.
                if (stateIndex == 1)
                {
                    this.index++;
                }
                // The looping restore FX starts on the eleventh such call at stage 1, and only
                // once per refill until READY stops it.
                if (!string.IsNullOrEmpty(this.onRestoreFXEffect) && !started && stateIndex == 1 && this.index > 10)
                {
                    Publish(new PlayFXCmd { fxName = this.onRestoreFXEffect, timeout = 0.0f, owner = this, position = this.transform.position });
                    this.started = true;
                    this.index = 0;
                }
            }
        }
        /// <summary>
        /// started tracks whether the looping restore FX is running; index counts frames spent at
        /// stage 1 since the last reset.
        /// </summary>
        private bool started = false;
        private int index = 0;

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (this.timeout <= 0f)
                return;
            this.timeout -= Time.deltaTime;
            // Reached on the frame the countdown crosses below zero; the else branch handles every
            // frame before that.
            if (this.timeout < 0f)
            {
                Publish(new HideSimplebarCmd { target = this });
                if (!string.IsNullOrEmpty(this.fxRestore))
                    Publish(new PlayFXCmd { fxName = this.fxRestore, position = GetFXPosition(), owner = this });
                if (this.fxRestorePunch)
                {
                    iTween.PunchScale(this.gameObject, iTween.Hash("amount", Vector3.one * 0.1f));
                    this.gameObject.SendMessage("PunchHighlight");
                }
                // State goes to READY before SetState so the ready visuals are chosen.
                this.state = eState.READY;
                this.SetState();
                if (!string.IsNullOrEmpty(this.readyClip))
                {
                    SoundManager.GetInstance().PlaySound(this.transform.position, this.readyClip, false);
                }
                // Runs the input-enter check again now that the resource can accept work.
                CheckInputEnter();
            }
            else
            {
                simplebarService.UpdateProgress(this, 1f - this.timeout / this.restoreTime);
                this.SetState();
            }
        }

        public override bool IsWorkAvailable()
        {
            // Work needs all three: READY state, the base conditions and no steal in progress.
            return this.state == eState.READY && base.IsWorkAvailable() && !isStealingNow;
        }
        public override void OnInputEnter()
        {
            // Input enter also passes to the base when the resource is disabled but
            // eventOnDisabled is set.
            if (this.IsWorkAvailable() || !this.isEnabled && this.eventOnDisabled)
                base.OnInputEnter();
        }
        public override void OnInputExit()
        {
            base.OnInputExit();
        }
        public override void OnInputDown()
        {
            // Presses are ignored while the resource is refilling.
            if (this.state != eState.READY)
                return;
            base.OnInputDown();
        }
        public override void OnTaskFinished()
        {
            Publish(new PushScoreCmd { score = score });
            // Entering RESTORE with a full timeout starts the countdown that OnUpdate drives.
            this.state = eState.RESTORE;
            this.timeout = this.restoreTime;
            this.SetState();
            if (this.fsm != null)
                this.fsm.SendEvent("ON_RESOURCE_TAKE");
            CheckInputEnter();
        }
    }
}
