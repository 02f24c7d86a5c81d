/*
 * Brain task that runs a given delegate on the character once, in its first Update, and reports
 * completion right away, so scripted sequences can insert instant actions.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;

        public class CharacterFunctionTask : BrainTask
    {
        public delegate void FunctionTask(CharacterEntity character);

        FunctionTask task;

        public CharacterFunctionTask(FunctionTask task)
        {
            this.task = task;
        }

        override public bool Update()
        {
            task(character);
            return true;
        }
    }
}
