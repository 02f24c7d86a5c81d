/*
 * Brain task that walks a worker back to the home entry point for its homeSlot and, on arrival,
 * enters the home when isNeedHideHome is set.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;
    public class CharacterTaskReturnHome : BrainTask
    {
        public CharacterTaskReturnHome()
        {

        }

        public override bool Update()
        {
            bool result = !(character.mover.IsHaveTarget());
            if (result)
            {
                if ((character as WorkerEntity).isNeedHideHome)
                    (character as WorkerEntity).EnterHome();
            }

            return result;
        }

        public override void Start()
        {
            base.Start();
            var currentPosition = character.transform.position;
            var targetSlot = (character as WorkerEntity).homeSlot;
            var homePoint = (character as WorkerEntity).home.GetEntryPoint(targetSlot);
            
            // Distance is measured in the XY plane only, and within 0.15 units no move is issued.
            // For example, (1,1,5) and (1.1,1,0) are 0.1 apart, so Update finishes at once.
            if (((Vector2)currentPosition - (Vector2)homePoint).magnitude > 0.15f)
            {
                character.mover.MoveTo((character as WorkerEntity).home.gameObject, targetSlot);
            }

        }

        public override void Stop()
        {
            base.Stop();
        }
    }
}
