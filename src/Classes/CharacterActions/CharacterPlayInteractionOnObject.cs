/*
 * Brain task that plays the action animation chosen by actionIdx while facing a given GameObject
 * for a fixed time, then turns the animation off in Stop.
 */
using UnityEngine;


namespace GartaLin.Classes.CharacterActions
{
    using GartaLin;

    public class CharacterPlayInteractionOnObject : BrainTask
    {
        GameObject target;
        float actionIdx;
        float timeout;
        public CharacterPlayInteractionOnObject(GameObject obj, float actionIdx, float timeout)
        {
            target = obj;
            this.actionIdx = actionIdx;
            this.timeout = timeout;
        }
        /// <summary>
        /// The target is faced again every frame. The countdown uses plain frame time, not the
        /// character's interaction speed, and a timeout of 0 ends on the first Update.
        /// </summary>
        override public bool Update()
        {
            character.mover.LookAt(target.transform.position);
            timeout -= Time.deltaTime * 1;
            return timeout <= 0;

        }
        public override void Start()
        {
            base.Start();

            character.GetComponent<Animator>().SetFloat("action_idx", actionIdx);
            character.GetComponent<Animator>().SetBool("action", true);
            character.mover.LookAt(target.transform.position);

        }

        public override void SendEvent(string ev)
        {
            base.SendEvent(ev);

        }
        public override void Stop()
        {
            base.Stop();
            character.GetComponent<Animator>().SetBool("action", false);
        }

    }
}
