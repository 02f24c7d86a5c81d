/*
 * Brain task that walks a carrying worker to the closer of its home and a built storage and drops
 * the bag there; it ends once the worker carries nothing.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;

    public class CharacterReturnResourcesTask : BrainTask
    {

        public CharacterReturnResourcesTask()
        {

        }
        override public bool Update()
        {
            // No mover target means the walk has ended or never started, and the bag is dropped at
            // that point.
            if (!character.mover.IsHaveTarget())
            { 
                (character as WorkerEntity).DropBag();
            }

            return !(character as WorkerEntity).IsCarryingAnything();
        }
        override public void Start()
        {
            base.Start();

            if ((character as WorkerEntity).IsCarryingAnything())
                character.mover.MoveTo(GetReturnTarget());
        }

        public GameObject GetReturnTarget()
        {
            List<GameObject> returnTargets = new List<GameObject>();
            
            var _storage = GameObject.FindObjectOfType<StorageBuilding>();
            if (_storage != null && _storage.level > 0) returnTargets.Add(_storage.gameObject);
            returnTargets.Add((character as WorkerEntity).home.gameObject);

            // Candidates sort by path length, and invalid or blocked paths get int.MaxValue. Home
            // is always a candidate, so First never fails. The stable sort keeps storage first on
            // ties. Storage at 12 and home at 8 picks home.
            return returnTargets.OrderBy(x =>
            {
                PathRequestEvent req = new PathRequestEvent() { from = character.gameObject, to = x };
                character.Publish(req);
                if (req.result != null && req.result.IsValid() && !req.result.IsBlocked())
                {
                    return req.result.GetLength();
                }
                return (float)int.MaxValue;
            }).First();
        }

        public override void Stop()
        {
            base.Stop();
        }
    }
}
