/*
 * Flies a star's trail to the current fill edge of the spell panel's bar and awards points on
 * arrival. The trail then plays a UI effect and returns to this object.
 */
using System.Collections;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Classes
{
    public class SpellStarEntity : MapEntity
    {
        public int points;
        public FXEntity trail;

        public void Run()
        {
            this.StartCoroutine(this._Move());
        }

        private IEnumerator _Move()
        {
            this.trail.StartEmission();
            // The fill Image of the first UISpellPanel found in the scene is the destination.
            UnityEngine.UI.Image fillImage = FindObjectOfType<UISpellPanel>().fillImage;
            Vector3[] corners = new Vector3[4];
            // World corners come in the order bottom-left, top-left, top-right, bottom-right.
            fillImage.rectTransform.GetWorldCorners(corners);
            for (int index = 0; index < corners.Length; ++index)
                corners[index].z = 1f;
            float distance = Vector2.Distance(corners[0], corners[3]);
            // Distance from the left edge to the fill edge. Example: bar width 4 and fillAmount
            // 0.25 give 1, so the target x is left edge + 1, at the vertical middle of the bar.
            float fillWidth = Mathf.Lerp(0.0f, distance, fillImage.fillAmount);
            Vector3 position = new Vector3(corners[0].x + fillWidth, (corners[0].y + corners[1].y) / 2f);
            Vector3 beginPosition = this.trail.transform.position;
            bool moving = true;
            float timeout = 0.0f;
            while (moving)
            {
                timeout += Time.deltaTime;
                // Lerp clamps t at 1, so the trail reaches the target about one second after the
                // start.
                this.trail.transform.position = Vector3.Lerp(beginPosition, position, timeout);
                yield return null;
                // A squared distance under 0.05 means the trail is within about 0.22 units of the
                // target.
                if ((this.trail.transform.position - position).sqrMagnitude < 0.05f)
                {
                    this.Publish(new PushPointsEvent() { points = this.points });
                    moving = false;
                    this.trail.StopEmission();
                    this.Publish(new PlayFXCmd()
                    {
                        fxName = "fx-gold-fish-ui",
                        owner = this,
                        timeout = 0.0f,
                        position = this.trail.transform.position
                    });
                    // The trail waits one second at the bar before jumping back to this object's
                    // position.
                    yield return new WaitForSeconds(1f);
                    this.trail.transform.position = this.transform.position;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            // Emission is stopped on fetch, so only Run starts the trail.
            this.trail.StopEmission();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
        }
    }
}
