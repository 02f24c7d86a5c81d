/*
 * Star effect that, after the base restart on pool fetch, waits one second and then moves with
 * iTween over one second along a path from its start, 1 unit right, then 5 units left. It reports
 * playing through its own flag for four seconds in total, instead of by particle count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Classes
{
    public class FXLeavingStarEntity: FXEntity
    {
        private bool isPlaying = false;

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            StartCoroutine(this._Play());
        }

        public override bool IsPlaying()
        {
            return this.isPlaying;
        }

        private IEnumerator _Play()
        {
            this.isPlaying = true;
            yield return new WaitForSeconds(1f);
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "path", new Vector3[] { this.transform.position, this.transform.position + Vector3.right * 1, this.transform.position + Vector3.left * 5 },
                "time", 1f,
                "easetype", "easeInCirc"
            ));
            yield return new WaitForSeconds(3);
            this.isPlaying = false;
        }
    }
}
