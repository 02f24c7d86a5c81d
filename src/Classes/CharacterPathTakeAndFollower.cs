/*
 * Walks to interactionTarget, plays the "action" animation briefly, simulates completing that
 * resource's task, and then follows targets in order. Each leg waits for a path before moving, and
 * everything is queued once when the kernel loads.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using UnityEngine;

namespace GartaLin.Classes
{
	class CharacterPathTakeAndFollower : CharacterEntity
    {

        public GameObject interactionTarget;
        public GameObject[] targets;

        /// <summary>
        /// When set, the character also waits for a path to the first follow target before leaving
        /// for the interaction.
        /// </summary>
        public bool waitPathForZeroTarget;

        public override void Awake()
        {
            base.Awake();

        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            // Both waits run before any movement starts.
            brain.PushTask(new CharacterTaskWaitForPath(interactionTarget));
            if (waitPathForZeroTarget && targets.Length > 0)
            {
                brain.PushTask(new CharacterTaskWaitForPath(targets[0]));
            }
            brain.PushTask(new CharacterTaskMoveTo(interactionTarget));
            brain.PushTask(new CharacterFunctionTask(x => 
            {
                GetComponent<Animator>().SetBool("action", true);
            }));
            // Holds the "action" animation for half a unit of the timeout before it is switched
            // off.
            brain.PushTask(new CharacterTaskTimeout(0.5f));
            brain.PushTask(new CharacterFunctionTask(x =>
            {
                GetComponent<Animator>().SetBool("action", false);
            }));
            brain.PushTask(new CharacterFunctionTask(x =>
            {
                // Requires a ResourceMapEntity on interactionTarget.
                interactionTarget.GetComponent<ResourceMapEntity>().SimulateTaskComplete();
            }));


            // Each follow leg waits for its own path.
            for (var i = 0; i < targets.Length; i++)
            {
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }


    }

}
