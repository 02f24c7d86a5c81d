/*
 * Repairable resource that turns on deactivateOnFinished in Awake; it has a next state only while
 * level stays below the count of stateTransforms.
 */
using UnityEngine;

namespace GartaLin.Classes
{
    public class ResourceStepEntity : ResourceRepairable
    {
        public override void Awake()
        {
            base.Awake();
            this.deactivateOnFinished = true;
        }
        protected override bool IsHaveNextState()
        {
            return this.level < this.stateTransforms.Length;
        }
    }
}
