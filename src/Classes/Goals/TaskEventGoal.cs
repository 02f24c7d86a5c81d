/*
 * Goal that becomes complete when OnEvent receives the configured "event" name, and stays complete
 * afterwards. GetTargets returns the game object of each ResourceMapEntity whose guid equals the
 * configured guid, or an empty array when no guid is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Goals
{
    public class TaskEventGoal : BaseGoal
    {
        string ev;
        string guid;

        bool isComplete = false;

        public TaskEventGoal(IniSectionAccessor accessor) : base(accessor)
        {
            this.ev = accessor.GetString("event", string.Empty);
            this.guid = accessor.GetString("guid", string.Empty);
        }

        public override bool IsComplete()
        {
            return this.isComplete;
        }

        public override string GetDescription()
        {
            return this.header;
        }

        public override void OnEvent(string ev, params object[] data)
        {
            base.OnEvent(ev, data);
            // Only the incoming name is lowercased before comparing; the configured value is
            // compared as read.
            if (this.ev == ev.ToLower())
            {
                this.isComplete = true;
            }
        }

        public override GameObject[] GetTargets()
        {
            ResourceMapEntity[] entities = GameObject.FindObjectsOfType<ResourceMapEntity>();
            List<GameObject> targets = new List<GameObject>();
            // An empty guid yields no targets, even though entities may have empty guids
            // themselves.
            if (!string.IsNullOrEmpty(this.guid))
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    if (entities[i].guid == this.guid)
                    {
                        targets.Add(entities[i].gameObject);
                    }
                }
            }
            return targets.ToArray();
        }
    }
}
