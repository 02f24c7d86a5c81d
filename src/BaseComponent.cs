/*
 * Base for components whose per-frame work, OnUpdate, runs only on frames where the Entity on the
 * same object says it needs updating.
 */
using UnityEngine;
using GartaLin.Services;
using uFrame.Kernel;

namespace GartaLin
{
    public class BaseComponent : uFrameComponent
    {
        protected Entity entity;

        public virtual void Awake() {
            entity = GetComponent<Entity>();
        }

		// Update is called once per frame
		public virtual void Update () {
            if (entity.IsNeedUpdate()) {
                OnUpdate();
            }
		}

        public virtual void OnUpdate() {
            
        }
	}
}
