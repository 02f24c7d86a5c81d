/*
 * Goal that tracks the guids listed under "param". Each matching event whose first data item is a
 * still-pending guid removes that guid and decrements count, and the goal is complete at count 0.
 * GetTargets returns only entities whose guid is still pending, so finished ones drop out of
 * highlighting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaLin.Classes.Goals
{
    public class TaskFinishedGoal : BaseGoal
    {
        string[] guids;
        /// <summary>
        /// Holds the guids still pending; count starts at the length of the configured list.
        /// </summary>
        List<string> dGuids;
        int count;

        string ev;

        public TaskFinishedGoal(IniSectionAccessor accessor) : base(accessor)
        {
            this.guids = accessor.GetStringArray("param");
            // An empty list makes the goal complete from the start. With duplicates, for example
            // a, a, b, count is 3, and List.Remove drops one occurrence per event, so a needs two
            // events.
            this.count = this.guids.Length;
            this.ev = accessor.GetString("event", string.Empty);
            this.dGuids = new List<string>(this.guids);
        }

        public override bool IsComplete()
        {
            return this.count == 0;
        }

        public override string GetDescription()
        {
            return this.header;
        }

        public override void OnEvent(string ev, params object[] data)
        {
            base.OnEvent(ev, data);
            if (this.ev == ev.ToLower())
            {
                // The event must carry a string as its first data item; other payloads are
                // ignored.
                if (data.Length > 0 && data[0] is string && this.dGuids.Contains(data[0] as string))
                {
                    this.count--;
                    this.dGuids.Remove(data[0] as string);
                }
            }
        }

        public override GameObject[] GetTargets()
        {
            ResourceMapEntity[] entities = GameObject.FindObjectsOfType<ResourceMapEntity>();
            List<GameObject> targets = new List<GameObject>();

            for (int i = 0; i < entities.Length; i++)
            {
                for (int j = 0; j < this.dGuids.Count; j++)
                {
                    if (entities[i].guid == this.dGuids[j])
                    {
                        // An entity whose guid is pending twice is added twice.
                        targets.Add(entities[i].gameObject);
                    }
                }
            }
            return targets.ToArray();
        }
    }
}
