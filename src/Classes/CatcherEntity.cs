/*
 * Two-state resource point that flips between EMPTY and FULL each time a task on it finishes. Each
 * state owns a child transform that is shown only while that state is current. An interact button
 * from InteractButtonService mirrors the state and whether it can be used. It can be used only
 * when the resources for the current requirement are in hand and there is a valid, unblocked path
 * from the MainBuilding, so path and resource change events re-apply the state. In the FULL state
 * the base require and produce lists swap roles.
 */
using UnityEngine;
using System.Linq;
using System;
using
 System.Collections.Generic;
using UniRx;
using
GartaLin.Services;
using GartaLin.Components;

namespace GartaLin.Classes
{
    public class CatcherEntity : ResourceMapEntity
    {
        public enum eState
        {
        EMPTY,
        FULL
    }

    public eState currentState;
    public Sprite[] uiStates;
    UIInteractButton interactButton;
    Transform[] stateTransforms;

    public override void Awake()
    {
        base.Awake();
        deactivateOnFinished = false;


        this.OnEvent<EventPathChanged>().Subscribe(x =>
        {
            SetState((int)currentState);
        });

        this.OnEvent<EventResourcesChanged>().Subscribe(x =>
        {
            SetState((int)currentState);
        });

    }

    public override void KernelLoaded()
    {
        base.KernelLoaded();

            interactButton = uFrame.Kernel.uFrameKernel.Container.Resolve<InteractButtonService>().GetButtonInstance(this);
            interactButton.states = uiStates;
        // InitializeStates must run before SetState, which indexes stateTransforms.
        InitializeStates();
        SetState((int)currentState);
    }

    /// <summary>
    /// Collects the direct children in order and hides them all; child i later stands for state
    /// value i, so EMPTY is 0 and FULL is 1.
    /// </summary>
    public virtual void InitializeStates()
    {
        List<Transform> states = new List<Transform>();
        for (int i = 0; i < this.transform.childCount; i++)
        {
            var child = this.transform.GetChild(i);
            states.Add(child);
            states[i].gameObject.SetActive(false);
        }
        stateTransforms = states.ToArray();
    }
    public virtual void SetState(int idx)
    {
        for (int i = 0; i < stateTransforms.Length; i++)
        {
            stateTransforms[i].gameObject.SetActive(i == idx);
        }

        interactButton.SetState(idx, IsButtonAvailable());
    }

    public bool CheckPathForTarget()
    {
        var main = GameObject.FindObjectOfType<MainBuilding>().gameObject;
        if (main == gameObject) return true;
        // req.result is read straight after Publish, so a handler has to fill it during that call.
        PathRequestValidAndUnblocked req = new PathRequestValidAndUnblocked() { from = main, to = gameObject };
        Publish(req);
        return req.result;
    }

    public bool IsButtonAvailable()
    {
        bool result = uFrame.Kernel.uFrameKernel.Container.Resolve<ResourceManager>().HasResources(GetRequire());
        return result && CheckPathForTarget();
    }

    /// <summary>
    /// EMPTY needs the base requirement, and FULL needs what the base would produce; GetProduce
    /// swaps the other way.
    /// </summary>
    public override Resource[] GetRequire()
    {
        if (currentState == eState.EMPTY)
        {
            return base.GetRequire();
        }
        else
        {
            return base.GetProduce();
        }
    }
    public override Resource[] GetProduce()
    {
        if (currentState == eState.FULL)
        {
            return base.GetRequire();
        }
        else
        {
            return base.GetProduce();
        }
    }

    public override void OnTaskFinished()
    {
        base.OnTaskFinished();

        // EMPTY becomes FULL after the enabled event is sent; FULL becomes EMPTY before the
        // disabled event is sent.
        if (currentState == eState.EMPTY)
        {
            if (fsm != null) this.fsm.SendEvent("ON_STATE_ENABLED");
            currentState = eState.FULL;
        }
        else
        {
            currentState = eState.EMPTY;
            if (fsm != null) this.fsm.SendEvent("ON_STATE_DISABLED");
        }

        SetState((int)currentState);
    }

        public virtual void OnInteractButtonClick()
        {
            this.OnInputDown();
        }



        public override void OnTaskStatus(Task.eTaskStatus taskStatus)
        {
            base.OnTaskStatus(taskStatus);
            // The button hides while a task is ordered or pending and comes back when it finishes
            // or is cancelled; any other status leaves it as it is.
            if (taskStatus == Task.eTaskStatus.ORDERED || taskStatus == Task.eTaskStatus.PENDING)
            {
                interactButton.gameObject.SetActive(false);
            }
            else if (taskStatus == Task.eTaskStatus.FINISHED || taskStatus == Task.eTaskStatus.CANCELLED)
            {
                interactButton.gameObject.SetActive(true);
            }
        }
    }
}
