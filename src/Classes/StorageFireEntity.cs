/*
 * Fire on a resource map entity. When its task finishes, the object stops all fx emitters, turns
 * off its 2D collider and deactivates itself 3 seconds later.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class StorageFireEntity : ResourceMapEntity
    {
        public FXEntity[] fxArray;

        public override void OnTaskFinished()
        {
            // deactivateOnFinished is cleared before the base call, so hiding is left to the
            // delayed coroutine.
            deactivateOnFinished = false;
            base.OnTaskFinished();
            // The collider is turned off at once, so the fire takes no more input while it fades.
            GetComponent<Collider2D>().enabled = false;
            StartCoroutine(Deactivate());
        }
        public IEnumerator Deactivate() {
            for (int i = 0; i < fxArray.Length; i++) {
                fxArray[i].StopEmission();
            }
            yield return new WaitForSeconds(3f);
            gameObject.SetActive(false);
        }
    }
}
