/*
 * Goal that is complete when the ResourceManager from the kernel container holds at least the
 * required count of the resource type. That type and count come from the first entry of param_0.
 * The description fills the header's current and target placeholders, with current capped at the
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using uFrame.Kernel;
using GartaLin.Utils;

namespace GartaLin.Classes.Goals
{
    public class ResourceGoal : BaseGoal
    {
        protected Resource resource;

        public ResourceGoal(IniSectionAccessor accessor) : base(accessor)
        {
            this.resource = accessor.GetResources("param_0")[0];
        }

        public override bool IsComplete()
        {
            ResourceManager resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();
            return resourceManager.GetCount(this.resource.Type) >= this.resource.Count;
        }

        public override string GetDescription()
        {
            ResourceManager resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();

            int count = resourceManager.GetCount(this.resource.Type);
            // Example: a target of 10 shows 10 when 13 are held and 4 when 4 are held. The
            // IsComplete branch below gives the same cap when the target is reached.
            if (count > this.resource.Count)
                count = this.resource.Count;
            if (this.IsComplete())
                count = this.resource.Count;

            return this.header.@_(new Dictionary<string, string>() { { "current", count.ToString() }, { "target", this.resource.Count.ToString() } });
        }

        public override GameObject[] GetTargets()
        {
            return new GameObject[] { };
        }
    }
}
