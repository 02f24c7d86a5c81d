/*
 * Represents a mine that can be worked a set number of times before it is used up. KernelLoaded
 * collects the child transforms as visual states and shows child 1. Each OnTaskFinished lowers
 * count. When count reaches zero, the mine switches to EMPTY, shows child 0, runs the base finish
 * logic once and turns off highlighting. Input is passed to the base only while the state is
 * NONEMPTY.
 */
using System;
using UnityEngine;

namespace GartaLin.Classes
{
    public class MineBuilding : ResourceMapEntity
    {
        private enum eState { NONEMPTY, EMPTY };

        public bool isInvisibleInteract = true;

        /// <summary>
        /// Uses left. GetStack scales the first produce entry by this value, and OnTaskFinished
        /// empties the mine when it reaches zero.
        /// </summary>
        public int count = 2;

        private Transform[] stateTransforms;
        private eState currentState;

        public MineBuilding()
            : base()
        {

        }

        public override void Awake()
        {
            base.Awake();

            // Both flags are cleared so finishing leaves the object in place; child 0 shows the
            // used-up look instead.
            this.removeFromPathOnFinished = false;
            this.deactivateOnFinished = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            this.InitializeStates();
            this.SetState(1);
        }

        /// <summary>
        /// Activates only the child at idx and hides the rest; an idx outside the array hides them
        /// all. InitializeStates must have filled stateTransforms first.
        /// </summary>
        public virtual void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; ++i)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        public virtual void InitializeStates()
        {
            this.stateTransforms = new Transform[this.transform.childCount];
            for (int i = 0; i < this.stateTransforms.Length; ++i)
            {
                this.stateTransforms[i] = this.transform.GetChild(i);
                this.stateTransforms[i].gameObject.SetActive(false);
            }
        }

        public override void OnInputEnter()
        {
            if (this.currentState == eState.NONEMPTY)
                base.OnInputEnter();
        }

        public override void OnInputExit()
        {
            if (this.currentState == eState.NONEMPTY)
                base.OnInputExit();
        }

        public override void OnInputDown()
        {
            if (this.currentState == eState.NONEMPTY)
                base.OnInputDown();
        }

        public override Resource[] GetStack()
        {
            if (this.produce.Length > 0)
            {
                // Offers the whole remaining yield as one stack: a produce entry of 4 with count 2
                // returns that type with 8.
                return new Resource[] { new Resource(produce[0].Type, produce[0].Count * this.count) };
            }
            return base.GetStack();
        }
        public override void OnTaskFinished()
        {
            // Every finish except the last only lowers count. With the default of 2, the second
            // finish brings it to zero and is the only one that reaches base.OnTaskFinished.
            this.count--;

            if (this.count == 0)
            {
                this.currentState = eState.EMPTY;
                this.SetState(0);

                base.OnTaskFinished();

                // DontRequireReceiver keeps Unity from logging an error when no component handles
                // the message.
                this.gameObject.SendMessage("DisableHighlighting", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
