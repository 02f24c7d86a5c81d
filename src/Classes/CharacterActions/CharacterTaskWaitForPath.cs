/*
 * Brain task that holds a character until a valid, unblocked path to a target exists. It checks
 * every half second, the first time half a second after it starts, and plays a greeting animation
 * now and then while it waits.
 */
using UnityEngine;

namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;
    public class CharacterTaskWaitForPath : BrainTask
    {

        float timeout;
        float checkTimeout = 0.5f;
        GameObject pathTarget;
        float sumTime;

        public CharacterTaskWaitForPath(GameObject pathTarget)
        {
            timeout = checkTimeout;
            this.pathTarget = pathTarget;
        }

        public override bool Update()
        {
            sumTime += Time.deltaTime;
            // After more than 5 s, a random 5 to 15 s is subtracted, so the next greeting comes
            // roughly that many seconds later.
            if(sumTime > 5f)
            {
                sumTime -= UnityEngine.Random.Range(5f,15f);
                Animator animator = character.GetComponent<Animator>();
                animator.SetTrigger("hello");
            }

            timeout -= Time.deltaTime;
            if (timeout < 0)
            {
                timeout = checkTimeout;
                PathAdvancedRequestEvent req = new PathAdvancedRequestEvent() { from = character.gameObject, to = pathTarget, slot = 0 };
                character.Publish(req);

                // A null result only logs a warning; the task keeps waiting and asks again at the
                // next check.
                if (req.result == null)
                {
                    UnityEngine.Debug.LogWarning("Null path result");
                }

                if (req.result != null && req.result.IsValid() && !req.result.IsBlocked())
                {
                    return true;
                }
            }
            return false;
        }

    }
}
