/*
 * Map sprite placed at z -1000 when it wakes. Remove fades the sprite's alpha from 1 to 0 over
 * about one second and then deactivates the object.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    public class RoofEntity : MapEntity
    {
        public bool enableAutoAlign;
        private SpriteRenderer sprite;

        public override void Awake()
        {
            base.Awake();
            this.sprite = this.GetComponentInChildren<SpriteRenderer>();
            // Auto-align is switched on only when enableAutoAlign is set on the component.
            this.isNeedAutoalign = this.enableAutoAlign;
            Vector3 position = this.transform.position;
            position.z = -1000f;
            this.transform.position = position;
        }

        public void Remove()
        {
            this.StartCoroutine(this._Remove());
        }

        private IEnumerator _Remove()
        {
            // Without a sprite there is nothing to fade, so the object is hidden at once.
            if (this.sprite == null)
            {
                this.gameObject.SetActive(false);
                yield break;
            }
            else
            {
                float t = 1.0f;
                while (t > 0.0f)
                {
                    t -= Time.deltaTime;
                    // The colour is set to white with only alpha changing, so any tint on the
                    // sprite is replaced.
                    this.sprite.color = new Color(1f, 1f, 1f, t);
                    yield return null;
                }
                this.gameObject.SetActive(false);
            }
        }
    }
}
