/*
 * Wraps a pooled particle effect made of every ParticleSystem under this object. Awake caches each
 * system's emission module and renderer at the same index, and the other methods loop over those
 * arrays. Fetching from the pool restarts all systems and can ask the main camera to shake;
 * releasing stops them and clears owner and stopFlag.
 */
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes
{
    public class FXEntity : MapEntity
    {
        public bool shakeCamera = false;
        [HideInInspector]
        public Entity owner;
        [HideInInspector]
        public ParticleSystem[] pSystems = new ParticleSystem[0];
        [HideInInspector]
        public bool stopFlag = false;
        public string debug = string.Empty;

        /// <summary>
        /// Index i of both arrays belongs to pSystems[i]. They are filled once in Awake, so
        /// particle systems added later are not covered.
        /// </summary>
        ParticleSystem.EmissionModule[] emissionModules;
        ParticleSystemRenderer[] renderers;

        public override void Awake()
        {
            base.Awake();
            this.isNeedAutoalign = false;
            this.pSystems = this.GetComponentsInChildren<ParticleSystem>();
            this.emissionModules = new ParticleSystem.EmissionModule[this.pSystems.Length];
            this.renderers = new ParticleSystemRenderer[this.pSystems.Length];

            for (int i = 0; i < this.pSystems.Length; i++)
            {
                // EmissionModule is a struct that forwards to its ParticleSystem, so setting
                // enabled on the cached copy still changes the system.
                this.emissionModules[i] = this.pSystems[i].emission;
                this.renderers[i] = this.pSystems[i].GetComponent<ParticleSystemRenderer>();
            }
        }

        public virtual bool IsPlaying()
        {
            for (int i = 0; i < this.pSystems.Length; i++)
            {
                // A system counts as playing only while it has live particles and its renderer is
                // enabled. With no child systems the result is false.
                if (this.pSystems[i].particleCount > 0 && this.renderers[i].enabled == true)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsEmissionEnabled()
        {
            if (this.emissionModules.Length > 0)
            {
                // Only the first system's flag is reported. StartEmission and StopEmission set
                // every module alike, so after either call the first flag stands for all of them.
                return this.emissionModules[0].enabled;
            }
            return false;
        }

        public virtual void StartEmission()
        {
            for (int i = 0; i < this.emissionModules.Length; i++)
            {
                this.emissionModules[i].enabled = true;
            }
        }

        public virtual void StopEmission()
        {
            for (int i = 0; i < this.emissionModules.Length; i++)
            {
                this.emissionModules[i].enabled = false;
            }
        }

        /// <summary>
        /// Called when we get object from pool. Here we are reset state and start effect.
        /// </summary>
        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            for (int i = 0; i < this.pSystems.Length; i++)
            {
                // Stopping before playing, children included, restarts the effect from the
                // beginning even if it was still running when released.
                this.pSystems[i].Stop(true);
                this.pSystems[i].Play(true);
            }
            if (this.shakeCamera)
            {
                // DontRequireReceiver means no error is raised if nothing on the camera handles
                // Shake.
                Camera.main.SendMessage("Shake", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Called when we return object to the pool. Here we are stop effect and reset internal state.
        /// </summary>
        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
            for (int i = 0; i < this.pSystems.Length; i++)
            {
                this.pSystems[i].Stop(true);
            }
            this.stopFlag = false;
            this.owner = null;
        }
    }
}
