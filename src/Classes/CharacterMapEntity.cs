/*
 * Resource entity that can also move. Like CharacterEntity, it makes sure a Mover exists in Awake
 * and ticks a brain from OnUpdate after the base update, but the brain is a NonCharacterBrain
 * built from the game object. Animator events go to that brain, and the speed getters default to
 * defaultSpeed and 1.
 */
#region usings

using UnityEngine;
using GartaLin.Services;
using UnityEngine.Events;
using GartaLin.Interfaces;
using GartaLin.Classes.CharacterActions;
#endregion

namespace GartaLin.Classes
{
    public class CharacterMapEntity : ResourceMapEntity, IMoveableCharacter
    {
        public Mover mover;
        public NonCharacterBrain brain;
        public float defaultSpeed = 1;

        public override void Awake()
        {
            //All Awake logic should occurr in here... Do not forget to call the base.Awake() first!
            base.Awake();
            mover = gameObject.GetComponent<Mover>();
            if (mover == null)
            {
                mover = gameObject.AddComponent<Mover>();
            }
            brain = new NonCharacterBrain(this.gameObject);
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            brain.Update();
        }

        public virtual float GetCurrentSpeed()
        {
            return defaultSpeed;
        }

        public virtual float GetAnimatorSpeed()
        {
            return 1;
        }

        public virtual float GetInteractionSpeed()
        {
            return 1;
        }

        public override void OnAnimatorEvent(string ev)
        {
            base.OnAnimatorEvent(ev);
            brain.SendEvent(ev);
        }

    }
}
