/*
 * Base for characters: Awake makes sure the object has a Mover and builds a Brain around the
 * entity, OnUpdate ticks that brain each frame after the base update, and animator events are
 * passed on to it. Subclasses override the task and speed getters, which default to no task,
 * defaultSpeed and a factor of 1.
 */
using UnityEngine;
using GartaLin.Interfaces;
namespace GartaLin
{
    public class CharacterEntity : MapEntity, IMoveableCharacter
    {
        public Mover mover;
        public Brain brain;
        public float defaultSpeed = 1;

        public override void Awake()
        {
            base.Awake();
            // An existing Mover is reused; otherwise one is added, so mover is never null after
            // Awake.
            mover = gameObject.GetComponent<Mover>();
            if(mover == null)
            {
                mover = gameObject.AddComponent<Mover>();
            }
            brain = new Brain(this);
        }

        public virtual Task GetCurrentTask()
        {
            return null;
        }

        /// <summary>
        /// Returns a point above the character for hints. With a SpriteRenderer the offset is the
        /// sprite's local top edge, so max.y 1.5 at (2,3,0) gives (2,4.5,0); without one the point
        /// is one unit up.
        /// </summary>
        public Vector3 GetHintPosition()
        {
            var _spriteRenderer = GetComponent<SpriteRenderer>();
            if (_spriteRenderer != null) return Vector3.up * _spriteRenderer.sprite.bounds.max.y + transform.position;
            return transform.position + Vector3.up * 1;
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
