/*
 * Brain task that calls EnterHome on the worker once, in Start, and ends on its first Update; the
 * character must be a WorkerEntity.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions{
	using GartaLin;

    public class CharacterTaskEnterHome : BrainTask
    {
        public CharacterTaskEnterHome()
        {
            
        }
        public override bool Update()
        {
            return true;
        }
        public override void Start()
        {
            base.Start();
            (character as WorkerEntity).EnterHome();

        }
        public override void Stop()
        {
            base.Stop();

        }
    }
}
