/*
 * Reveals a hidden group by fading it in. Show gathers the active, pure white sprite renderers
 * under each direct child, sets them to transparent, activates the group and fades them back to
 * full alpha over about a second. Sprites with any other colour are left as they are.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaLin.Classes
{
    public class ResourceGroupEntity : Entity
    {
        public override void Awake()
        {
            base.Awake();
        }

        public void Show()
        {
            var transforms = new Transform[this.transform.childCount];
            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i] = this.transform.GetChild(i);
            }

            var spriteList = new List<SpriteRenderer>();
            foreach (var t in transforms)
            {
                // Only renderers whose colour equals white are faded, so tinted or already
                // transparent sprites keep their colour.
                var sprites = t.GetComponentsInChildren<SpriteRenderer>().Where(x => x.gameObject.activeSelf && x.color == Color.white).ToArray();
                spriteList.AddRange(sprites);
            }

            for (int i = 0; i < spriteList.Count; i++)
            {
                spriteList[i].color = new Color(1,1,1,0);
            }

            // The object is activated before the coroutine starts, because Unity does not start
            // coroutines on inactive objects.
            this.gameObject.SetActive(true);
            this.StartCoroutine(FadeInSprites(spriteList));
        }

        IEnumerator FadeInSprites(List<SpriteRenderer> renderers)
        {
            float t = 0;
            while (t < 1)
            {
                t += Time.deltaTime;
                // Clamping makes the last frame set alpha to exactly 1 even when the frame time
                // overshoots; renderers destroyed mid-fade are skipped.
                t = Mathf.Clamp01(t);
                for (int i = 0; i < renderers.Count; i++)
                {
                    if (renderers[i] != null)
                        renderers[i].color = new Color(1,1,1,t);
                }
                yield return null;
            }
        }
    }
}
