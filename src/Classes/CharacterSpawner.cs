/*
 * Sends a character to switch on activationTarget and then leave through exitTarget, where it
 * deactivates itself. The run starts when a task is created on triggerTarget. Without a
 * triggerTarget, it starts as soon as a path to activationTarget exists. Missing activation or
 * exit targets disable the spawner at Awake.
 */
using GartaLin.Classes.CharacterActions;
using UniRx;
using UnityEngine;

namespace GartaLin.Classes
{
    public class CharacterSpawner : CharacterEntity
    {
        public ResourceMapEntity triggerTarget;
        public GameObject activationTarget;

        public GameObject exitTarget;

        public bool useGatheringAnimation;

        public override void Awake()
        {
            base.Awake();
            
            // Both targets are required by StartAction, so the object is switched off rather than
            // run without them.
            if(activationTarget == null || exitTarget == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (triggerTarget != null)
                {
                    // Fires StartAction on every task created for the trigger, so repeated tasks
                    // queue repeated runs.
                    this.OnEvent<EventTaskCreated>().Where(x => x.target.GetGameObject() == triggerTarget.GetGameObject()).Subscribe(x =>
                    {
                        StartAction();
                    });
                }
                else
                {
                    // This wait is queued before StartAction's steps, so the first move waits for
                    // the path.
                    brain.PushTask(new CharacterTaskWaitForPath(activationTarget));
                    StartAction();
                }
            }
        }

        /// <summary>
        /// Queues the whole run on the brain; it is virtual so subclasses can replace the sequence.
        /// </summary>
        public virtual void StartAction()
        {
            brain.PushTask(new CharacterTaskMoveTo(activationTarget));

            // Plays "action" for a timeout of 1 before the activation.
            if(useGatheringAnimation)
            {
                brain.PushTask(new CharacterFunctionTask(x =>
                {
                    x.GetComponent<Animator>().SetBool("action", true);
                }));
                brain.PushTask(new CharacterTaskTimeout(1f));
                brain.PushTask(new CharacterFunctionTask(x =>
                {
                    x.GetComponent<Animator>().SetBool("action", false);
                }));
            }
            // activationTarget is only switched on once the character has reached it.
            brain.PushTask(new CharacterFunctionTask(x =>
            {
                activationTarget.gameObject.SetActive(true);
            }));

            brain.PushTask(new CharacterTaskMoveTo(exitTarget));
            brain.PushTask(new CharacterFunctionTask(x =>
            {
                gameObject.SetActive(false);
            }));
        }

    }

}
