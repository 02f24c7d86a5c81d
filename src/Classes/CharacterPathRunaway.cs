/*
 * Walks through its targets once the trigger object is inactive. The brain checks that condition
 * before every leg, so reactivating the trigger pauses the walk at the next target.
 */
using GartaLin;
using GartaLin.Classes.CharacterActions;
using UnityEngine;

namespace GartaLin.Classes
{
	class CharacterPathRunaway : CharacterEntity
    {

        public GameObject[] targets;

        public GameObject trigger;

        public override void Awake()
        {
            base.Awake();
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();

            for (var i = 0; i < targets.Length; i++)
            {
                // Reads activeSelf only, so an inactive parent alone does not count.
                brain.PushTask(new CharacterTaskWaitCondition(x => 
                {
                    return !trigger.activeSelf;
                }));
                brain.PushTask(new CharacterTaskWaitForPath(targets[i]));
                brain.PushTask(new CharacterTaskMoveTo(targets[i]));
            }
        }
    }

}
