/*
 * Map object that blocks a ResourceMapEntity. Awake disables the target, and once the kernel is
 * loaded each BigFireStartEvent calls Hide, which deactivates this object, re-enables the target
 * and publishes the ice block effect at this position. BigFireStartEvent is an empty marker class.
 */
using System;
using UnityEngine;

using GartaLin.Classes;
using GartaLin.Interfaces;
using GartaLin.Services;
using GartaLin.Utils;

using uFrame.Kernel;

using UniRx;


namespace GartaLin.Classes
{
    public class BigFireStartEvent
    {
    }

    public class IceItem : MapEntity
    {
        public ResourceMapEntity lockTarget;

        public override void Awake()
        {
            base.Awake();
            // lockTarget must be assigned, since it is dereferenced here without a check.
            this.lockTarget.isEnabled = false;
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
            this.OnEvent<BigFireStartEvent>().Subscribe(x =>
            {
                Hide();
            });
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            this.lockTarget.isEnabled = true;
            Publish(new PlayFXCmd()
            {
                position = this.transform.position,
                fxName = "fx-ice_block"
            });
        }
    }
}
