/*
 * Base type for level goals built from an INI section. The constructor reads showAfter, id and the
 * header (passed through @_), and subclasses override IsComplete, OnEvent, GetDescription and
 * GetTargets, while Update just reports IsComplete. The highlight methods work on GetTargets:
 * start stores the targets and messages them, tick punches them again, and stop resets them and
 * clears the list. GetAttentionTargets merges entities whose guid is listed under "attention" with
 * GetTargets and caches the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using GartaLin.Utils;

namespace GartaLin.Classes.Goals
{
    public class BaseGoal
    {
        public IniSectionAccessor accessor;

        private GameObject[] highlighted;
        private GameObject[] attentionTargets;

        public string showAfter;
        public string id;
        public string header;

        public BaseGoal(IniSectionAccessor accessor)
        {
            this.accessor = accessor;
            // Unlike id and header, a missing showAfter key yields null rather than an empty
            // string.
            this.showAfter = accessor.GetString("showAfter", null);
            this.id = accessor.GetString("id", string.Empty);
            this.header = accessor.GetString("header", string.Empty).@_();
        }

        public virtual void OnEvent(string ev, params object[] data)
        {
        }

        public virtual bool Update()
        {
            return this.IsComplete();
        }

        public virtual string GetDescription()
        {
            return this.header;
        }

        public virtual bool IsComplete()
        {
            return false;
        }

        public virtual void Stop()
        {
        }

        public virtual void OnHighlightTick()
        {
            if (this.highlighted != null)
            {
                foreach (var h in this.highlighted)
                {
                    if (h != null)
                        h.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public virtual GameObject[] GetAttentionTargets()
        {
            // The result is built once. Later calls return the cached array even if entities are
            // destroyed or GetTargets would now return something else.
            if (this.attentionTargets != null)
                return this.attentionTargets;

            string[] attention = this.accessor.GetStringArray("attention");

            //find by guid
            ResourceMapEntity[] entities = GameObject.FindObjectsOfType<ResourceMapEntity>();
            List<GameObject> targets = new List<GameObject>();
            if (attention.Length > 0)
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    // An entity matches when its guid equals any attention entry. Duplicates are
                    // not removed, so an entity that is also returned by GetTargets appears twice.
                    if (Array.IndexOf(attention, entities[i].guid) > -1)
                    {
                        targets.Add(entities[i].gameObject);
                    }
                }
            }

            targets.AddRange(this.GetTargets());
            this.attentionTargets = targets.ToArray();
            return this.attentionTargets;
        }

        public virtual GameObject[] GetTargets()
        {
            return new GameObject[0];
        }

        public virtual void OnHighlightStart()
        {
            this.highlighted = this.GetTargets();
            foreach (var h in this.highlighted)
            {
                // Sets an extra highlight value of 0.2 on each target; OnHighlightStop puts it
                // back to 0.
                h.SendMessage("SetHighlightAdditionalValue", 0.2f, SendMessageOptions.DontRequireReceiver);
                h.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual void OnHighlightStop()
        {
            if (this.highlighted != null)
            {
                foreach (var h in this.highlighted)
                {
                    if (h != null)
                        h.SendMessage("SetHighlightAdditionalValue", 0f, SendMessageOptions.DontRequireReceiver);
                }
                // Once cleared, OnHighlightTick and OnHighlightStop do nothing until the next
                // OnHighlightStart.
                this.highlighted = null;
            }
        }
    }
}
