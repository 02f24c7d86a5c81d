/*
 * Scripted character that breaks out once the kernel loads. It opens the doors, faces down, plays
 * its action and hits, then walks to exitTarget, closes the doors and deactivates itself. The
 * steps are pushed onto the brain as function tasks, and the pauses between them are
 * CharacterTaskTimeout entries.
 */
#region usings

using UnityEngine;
using UniRx;
using GartaLin.Services;
using UnityEngine.Events;
using GartaLin.Classes.CharacterActions;
using GartaLin.Classes;

#endregion

namespace GartaLin.Classes
{
    class CharacterBreakAndRun : CharacterEntity
    {
        public GameObject exitTarget;
        public GameObject[] targets;
        public GameObject[] doors;

        public CharacterBreakAndRun()
        {
        }

        public override void Awake()
        {
            //All Awake logic should occurr in here... Do not forget to call the base.Awake() first!
            base.Awake();
        }
        /// <summary>
        /// Plays the hit effect and sound at the character and lowers the level of each
        /// ResourceRepairable among targets, with a finishing effect at each one, then shakes the
        /// camera. Null targets and targets without that component are skipped.
        /// </summary>
        public void Hit()
        {
            Publish(new PlayFXCmd() { position = this.transform.position, fxName = "fx-barrier-big-hit" });
            SoundManager.GetInstance().PlaySound("explosion_3", false);
            foreach (var target in targets)
            {
                if (target != null)
                {
                    var rep = target.GetComponent<ResourceRepairable>();
                    if (rep != null)
                    {
                        rep.LevelDown();
                        Publish(new PlayFXCmd() { position = rep.GetFXPosition(), fxName = "fx-barrier-big-fin" });
                    }
                }
            }
            iTween.ShakePosition(Camera.main.gameObject, Vector3.one * 0.2f, 0.3f);
        }
        public override void KernelLoaded()
        {
            base.KernelLoaded();
            foreach(var door in doors)
            {
                if (door != null)
                {
                    door.GetComponent<Animator>().CrossFadeInFixedTime("Open", 0);
                }
            }
            mover.LookAt(this.transform.position + Vector3.down);

            // Pauses in seconds: 1.3 before the action starts, 1 until the hit, and 0.3 before the
            // action stops.
            brain.PushTask(new CharacterTaskTimeout(1.30f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                base.GetComponent<Animator>().SetBool("action", true);
            }));
            brain.PushTask(new CharacterTaskTimeout(1f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                Hit();
            }));
            brain.PushTask(new CharacterTaskTimeout(0.3f));
            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                base.GetComponent<Animator>().SetBool("action", false);
            }));
            //goout
            brain.PushTask(new CharacterTaskMoveTo(exitTarget));

            brain.PushTask(new CharacterFunctionTask((x) =>
            {
                foreach (var door in doors)
                {
                    if (door != null)
                    {
                        door.GetComponent<Animator>().CrossFadeInFixedTime("Close", 0);
                    }
                }

                // Deactivating the object ends the sequence, right after the doors are closed.
                this.gameObject.SetActive(false);
            }));

        }
    }
}
