/*
 * Brain task that sends the mover to a GameObject at the given slot, 0 by default, in Start, and
 * ends once the mover no longer has a target.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;

    public class CharacterTaskMoveTo : BrainTask
    {

        GameObject target;
        int slotIdx;
        public CharacterTaskMoveTo(GameObject target, int slotIdx = 0)
        {
            this.target = target;
            this.slotIdx = slotIdx;
        }

        public override void Start()
        {
            base.Start();
            character.mover.MoveTo(target, slotIdx);
        }

        public override bool Update()
        {
            return !(character.mover.IsHaveTarget());
        }
    }
}
