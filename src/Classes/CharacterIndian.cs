/*
 * Scripted character that heads for the MainBuilding found in Awake. It starts after a task on
 * triggerTarget completes, or right away when triggerTarget is empty. It then waits for a clear
 * path, walks to slot 0 there and deactivates itself.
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
    public class CharacterIndian : CharacterEntity
    {
        public ResourceMapEntity triggerTarget;
        MainBuilding mainBuilding;
        public CharacterIndian()
        {
        }

        public override void Awake()
        {
            //All Awake logic should occurr in here... Do not forget to call the base.Awake() first!
            base.Awake();
            mainBuilding = GameObject.FindObjectOfType<MainBuilding>();
            if(triggerTarget!= null)
            {
            // Matching compares game objects, so any completed task on triggerTarget's object
            // starts the walk, and each such event pushes the sequence again.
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
                brain.PushTask(new CharacterTaskWaitForPath(mainBuilding.gameObject));
                brain.PushTask(new CharacterTaskMoveTo(mainBuilding.gameObject, 0));
                brain.PushTask(new CharacterFunctionTask((x) =>
                {
                    gameObject.SetActive(false);
                }));


        }
    }
}
