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
            SpellStarEntity spellStarEntity = this;
            spellStarEntity.trail.StartEmission();
            UnityEngine.UI.Image fillImage = FindObjectOfType<UISpellPanel>().fillImage;
            Vector3[] corners = new Vector3[4];
            fillImage.rectTransform.GetWorldCorners(corners);
            for (int index = 0; index < corners.Length; ++index)
                corners[index].z = 1f;
            float distance = Vector2.Distance(corners[0], corners[3]);
            float w = Mathf.Lerp(0.0f, distance, fillImage.fillAmount);
            Vector3 mpos = new Vector3(corners[0].x + w, (corners[0].y + corners[1].y) / 2f);
            Vector3 position = mpos;
            Vector3 beginPosition = spellStarEntity.trail.transform.position;
            bool moving = true;
            float timeout = 0.0f;
            while (moving)
            {
                timeout += Time.deltaTime;
                spellStarEntity.trail.transform.position = Vector3.Lerp(beginPosition, position, timeout);
                yield return null;
                if ((spellStarEntity.trail.transform.position - position).sqrMagnitude < 0.0500000007450581)
                {
                    spellStarEntity.Publish(new PushPointsEvent() { points = spellStarEntity.points });
                    moving = false;
                    spellStarEntity.trail.StopEmission();
                    spellStarEntity.Publish(new PlayFXCmd()
                    {
                        fxName = "fx-gold-fish-ui",
                        owner = spellStarEntity,
                        timeout = 0.0f,
                        position = spellStarEntity.trail.transform.position
                    });
                    yield return new WaitForSeconds(1f);
                    spellStarEntity.trail.transform.position = spellStarEntity.transform.position;
                }
            }
        }

        public override void OnPoolFetch()
        {
            base.OnPoolFetch();
            this.trail.StopEmission();
        }

        public override void OnPoolRelease()
        {
            base.OnPoolRelease();
        }
    }
}
