/*
 * Brain task that only waits: each Update subtracts frame time, and the task ends once the given
 * seconds have run out, or at once for zero or less.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;
    public class CharacterTaskTimeout : BrainTask
    {

        float timeout;
        public CharacterTaskTimeout(float timeout)
        {
            this.timeout = timeout;
        }
        public override bool Update()
        {
            timeout -= Time.deltaTime;
            return timeout <= 0;
        }
    }
}
