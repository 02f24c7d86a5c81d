/*
 * Brain task that evaluates a caller-supplied condition on the character every Update and ends on
 * the first frame it returns true.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    public class CharacterTaskWaitCondition : BrainTask
    {
        public delegate bool ConditionTask(CharacterEntity character);


        ConditionTask task;
        public CharacterTaskWaitCondition(ConditionTask task)
        {
            this.task = task;
        }
        public override bool Update()
        {
            return task(character);
        }
    }
}
