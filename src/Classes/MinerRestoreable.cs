/*
 * Drives a resource spot that cycles through four states after it is worked. From Ready, a running
 * task moves it to Interaction, which swaps between the first two InteractionStates over time. A
 * finished task pushes the score and starts Restore, which counts _timeout down from restoreTime
 * while a progress bar fills. Once less than 2.3 seconds remain, it plays optional restore
 * effects, switches to FinalAnimation for 2.3 seconds and then returns to Ready, playing
 * ReadyClip. An INSTANT_RESTORE spell during Restore skips straight to the final animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaLin.Services;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class MinerRestoreable : ResourceMapEntity
    {
        /// <summary>
        /// Both the length of the FinalAnimation phase and the amount of Restore time left at which
        /// that phase begins.
        /// </summary>
        private const float TimeoutFinalAnimation = 2.3f;

        public enum EState
        {
            Ready,
            Restore,
            FinalAnimation,
            Interaction
        };

        public EState State;
        public string ReadyClip;
        public Transform ReadyState;
        public Transform RestoreState;
        public Transform FinalAnimationState;

        public SimplebarService SimplebarService;

        public Transform[] InteractionStates;

        public string FxRestore;
        public bool FxRestorePunch;

        private Transform[] _stateTransforms;

        /// <summary>
        /// Seconds left in Restore or FinalAnimation, counting down. In Interaction it counts up as
        /// elapsed time instead.
        /// </summary>
        private float _timeout;

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.OnEvent<GartaLin.Services.OnSpellStartedEvent>().Subscribe(mEvent =>
             {
                 if (mEvent.spellType == GartaLin.Services.eSpellType.INSTANT_RESTORE)
                 {
                     this.Publish(new PlayFXCmd() { fxName = "fx-spell-restore", position = this.GetFXPosition() });

                     if (State == EState.Restore)
                     {
                         // Leaves 0.01 seconds, which is below the 2.3 threshold, so the next
                         // OnUpdate goes straight to FinalAnimation.
                         _timeout = 0.01f;
                     }
                 }
             });
            this.InitializeStates();
            this.SetState();

            this.SimplebarService = uFrame.Kernel.uFrameKernel.Container.Resolve<SimplebarService>();
        }

        /// <summary>
        /// Collects every direct child in order and hides it. The state fields are matched against
        /// these by reference, so a state transform must be a direct child to be shown.
        /// </summary>
        public virtual void InitializeStates()
        {
            var states = new List<Transform>();
            for (int i = 0; i < this.transform.childCount; i++)
            {
                var go = this.transform.GetChild(i);
                states.Add(go);
                states[i].gameObject.SetActive(false);
            }
            this._stateTransforms = states.ToArray();
        }

        /// <summary>
        /// Has no Interaction branch; that state's visuals are set only in OnUpdate.
        /// </summary>
        public virtual void SetState()
        {
            if (State == EState.Ready)
            {
                this.Publish(new HideSimplebarCmd() { target = this });
                foreach (var go in this._stateTransforms)
                    go.gameObject.SetActive(go == this.ReadyState);
            }
            else if (State == EState.Restore)
            {
                this.SimplebarService.Show(this);
                foreach (var go in this._stateTransforms)
                    go.gameObject.SetActive(go == this.RestoreState);
            }
            else if (State == EState.FinalAnimation)
            {
                foreach (var go in this._stateTransforms)
                    go.gameObject.SetActive(go == this.FinalAnimationState);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();

            if (State == EState.Restore)
            {
                if (_timeout > 0)
                {
                    _timeout -= Time.deltaTime;
                    // With restoreTime 10 this fires after 7.7 seconds; a restoreTime of 2.3 or
                    // less switches on the first update.
                    if (_timeout < TimeoutFinalAnimation)
                    {
                        if (!string.IsNullOrEmpty(FxRestore))
                        {
                            this.Publish(new PlayFXCmd() { fxName = FxRestore, position = GetFXPosition(), owner = this });
                        }

                        if (FxRestorePunch)
                        {
                            iTween.PunchScale(gameObject, iTween.Hash("amount", Vector3.one * 0.1f));
                            this.gameObject.SendMessage("PunchHighlight");

                        }

                        State = EState.FinalAnimation;
                        SetState();
                        // The timer is reset rather than carried over, so FinalAnimation lasts
                        // TimeoutFinalAnimation no matter how far below the threshold the Restore
                        // timer dropped.
                        _timeout = TimeoutFinalAnimation;

                    }
                    else
                    {
                        // Progress is the elapsed share of restoreTime: with restoreTime 10 and 6
                        // seconds left it reports 0.4. SetState is applied again on every such
                        // frame.
                        this.SimplebarService.UpdateProgress(this, 1 - _timeout / restoreTime);
                        SetState();
                    }
                }
            }
            else if (State == EState.FinalAnimation)
            {
                if (_timeout > 0)
                {
                    // Uses the same formula with the reset timer, so with restoreTime 10 the bar
                    // continues from about 0.77 toward 1 instead of jumping back.
                    this.SimplebarService.UpdateProgress(this, 1 - _timeout / restoreTime);

                    _timeout -= Time.deltaTime;
                    if (_timeout <= 0)
                    {
                        State = EState.Ready;
                        SetState();

                        if (!string.IsNullOrEmpty(ReadyClip))
                        {
                            GartaLin.Services.SoundManager.GetInstance().PlaySound(transform.position, ReadyClip, false, -1);
                        }
                        CheckInputEnter();
                    }
                }
            }
            else if (State == EState.Interaction)
            {
                _timeout += Time.deltaTime;
                // Clamp01 followed by rounding gives only 0 or 1. The first InteractionStates
                // entry shows until the elapsed time reaches half of GetInteractCount, then the
                // second one shows; with GetInteractCount 4 the switch comes at 2 seconds.
                int idx = Mathf.RoundToInt(Mathf.Clamp01(_timeout / GetInteractCount()));
                foreach (var go in this._stateTransforms)
                    go.gameObject.SetActive(go == this.InteractionStates[idx]);
            }
        }

        public override bool IsWorkAvailable()
        {
            return this.State == EState.Ready && base.IsWorkAvailable();
        }

        public override void OnInputEnter()
        {

            // Also lets hover through on a disabled object when eventOnDisabled is set, even
            // though no work is available.
            if (IsWorkAvailable() || (!this.isEnabled && eventOnDisabled))
            {
                base.OnInputEnter();
            }
        }

        public override void OnInputDown()
        {
            if (this.State == EState.Ready)
            {
                base.OnInputDown();
            }
        }

        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            if (taskStatus == Task.eTaskStatus.RUNNING)
            {
                State = EState.Interaction;
                SetState();
            }
        }

        public override void OnTaskFinished()
        {
            // Does not call base.OnTaskFinished; the score, the state change and the FSM event are
            // all handled here.
            this.Publish(new PushScoreCmd() { score = score });

            State = EState.Restore;
            // Starts the Restore countdown from the full restoreTime, so the bar begins at 0.
            _timeout = restoreTime;
            SetState();
            if (fsm != null)
            {
                fsm.SendEvent("ON_RESOURCE_TAKE");
            }

            CheckInputEnter();


        }
    }
}
