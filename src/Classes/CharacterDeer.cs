/*
 * Scripted character that waits until it can reach target, walks there and stays in its action
 * animation. With triggerTarget set, it starts when an EventTaskCompleted arrives for that object;
 * otherwise it starts during Awake.
 */
#region usings

using System;
using UnityEngine;
using UniRx;
using GartaLin.Services;
using UnityEngine.Events;
using GartaLin.Classes.CharacterActions;

#endregion

namespace GartaLin.Classes
{
    public class CharacterDeer : CharacterEntity
    {
        public ResourceMapEntity triggerTarget;
        public GameObject target;

        public CharacterDeer()
        {
        }

        public override void Awake()
        {
            //All Awake logic should occurr in here... Do not forget to call the base.Awake() first!
            base.Awake();
            if(triggerTarget!= null)
            {
            // Each matching event calls StartAction, which pushes the whole sequence again.
            this.OnEvent<EventTaskCompleted>()
         .Where(x => x.target.GetGameObject() == triggerTarget.GetGameObject())
         .Subscribe(x => {
             StartAction();
         });            
            }
            else
            {
                StartAction();
            }

            
        }

        public virtual void StartAction()
        {
            var collider = GetComponent<Collider2D>();
            if(collider != null)
            {
                collider.enabled = false;
            }
                brain.PushTask(new CharacterTaskWaitForPath(target));
                brain.PushTask(new CharacterTaskMoveTo(target,0));
                // The action flag is only set here and never cleared, so the animation stays on at
                // the end.
                brain.PushTask(new CharacterFunctionTask((x) =>
                {
                    gameObject.GetComponent<Animator>().SetBool("action", true);
                }));

        }
    }
}
