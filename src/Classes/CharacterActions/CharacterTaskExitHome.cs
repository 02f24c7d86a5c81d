/*
 * Brain task that calls ExitHome on the worker once, in Start, and ends on its first Update; the
 * character must be a WorkerEntity.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions{
	using GartaLin;

    public class CharacterTaskExitHome : BrainTask
    {
        public CharacterTaskExitHome()
        {

        }
        public override bool Update()
        {
            return true;
        }
        public override void Start()
        {
            base.Start();
            (character as WorkerEntity).ExitHome();

        }
        public override void Stop()
        {
            base.Stop();

        }
    }
}
