/*
 * Turns a resource object into one repaired in stages. Each direct child is one state, and level
 * picks both the visible child and the config section. A finished task raises the level, shows the
 * next child and reloads the config. The base finishing reward runs only on reaching the last
 * child, and the object stays active.
 */
using UnityEngine;
using UniRx;

namespace GartaLin.Classes
{
    public class ResourceRepairable : ResourceMapEntity
    {
        public int level;

        protected Transform[] stateTransforms = new Transform[0];

        public override void Awake()
        {
            base.Awake();
            deactivateOnFinished = false;

            this.OnEvent<EventPathLoaded>().Subscribe(x =>
            {
                OnPathLoaded();
            });
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            stateTransforms = new Transform[transform.childCount];
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i] = transform.GetChild(i);
            }
            SetState(level);
        }

        public virtual void OnPathLoaded()
        {
        }

        public override string GetConfigKey(int overrideLevel = -1)
        {
            // With id "bridge" and level 2 the key is "bridge__2"; a non-negative overrideLevel
            // replaces the level.
            return id + "__" + (overrideLevel > -1 ? overrideLevel : level);
        }

        public void ResetConfig()
        {
            _config = null;
        }

        public void SetState(int idx)
        {
            for (int i = 0; i < stateTransforms.Length; i++)
            {
                stateTransforms[i].gameObject.SetActive(i == idx);
            }
        }

        protected virtual bool IsHaveNextState()
        {
            // With three children, levels 0 and 1 have a next state and level 2 does not, so no
            // further work is offered.
            return level < stateTransforms.Length - 1;
        }

        public override bool IsWorkAvailable()
        {
            return base.IsWorkAvailable() && IsHaveNextState();
        }

        public override void OnTaskFinished()
        {
            level++;
            SetState(level);

            if (!IsHaveNextState())
            {
                base.OnTaskFinished();
            }

            // The config is cleared and reloaded after the level changes so the section for the
            // new level is read; the open hint is then refreshed.
            ResetConfig();
            LoadConfig();
            CheckInputEnter();
        }

        public void LevelDown()
        {
            if (level <= 0)
                return;

            level--;
            SetState(level);
            ResetConfig();
            LoadConfig();
            CheckInputEnter();
        }
    }
}
