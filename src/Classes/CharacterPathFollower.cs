/*
 * Walks a character through its targets in order, waiting for a path to each before moving. When
 * the last target is reached, it optionally raises a quest goal event and then sends PATH_REACHED
 * to a PlayMaker FSM on the same object. All steps are queued on the brain once, when the kernel
 * loads.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
	class CharacterPathFollower : CharacterEntity
    {
        public string questEventOnFinish;

        public GameObject[] targets;

        public override void Awake()
        {
            base.Awake();

        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            for (var i = 0; i < targets.Length; i++)
            {
                // Waiting for a path first keeps the move from starting while the route is
                // blocked.
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }

            // An empty name skips the goal event entirely.
            if(!string.IsNullOrEmpty(questEventOnFinish))
            {
                brain.PushTask(new CharacterFunctionTask(character => 
                {
                    Publish(new GoalEventCmd() { ev = questEventOnFinish });
                }));
            }

            // The FSM is looked up once at load, so one added later is not notified.
            var fsm = GetComponent<PlayMakerFSM>();
            if(fsm != null)
            {
                brain.PushTask(new CharacterFunctionTask(character => 
                {
                    fsm.SendEvent("PATH_REACHED");
                }));
            }
        }
    }

}
