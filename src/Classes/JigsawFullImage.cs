/*
 * Full puzzle picture. Awake hides it at alpha 0 unless the profile marks the scene's puzzle as
 * completed, and Complete fades its alpha from 0 to 1 over about one second.
 */
using System.Collections;
using UnityEngine;

namespace GartaLin.Classes
{
    class JigsawFullImage : MonoBehaviour
    {
        public void Awake()
        {
            // The puzzle number is the integer after the first underscore of the scene name, so a
            // scene named x_3 gives 3. A name without an underscore or a number there throws.
            int levelNumber = int.Parse(Application.loadedLevelName.Split('_')[1]);
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();
            if (!profile.IsPuzzleCompleted(levelNumber))
            {
                this.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            }
        }

        public void Complete()
        {
            StartCoroutine(this._Complete());
        }

        public IEnumerator _Complete()
        {            
            SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
            float t = 0;
            renderer.color = new Color(1,1,1,t);
            while (t < 1f)
            {
                t += Time.deltaTime;
                // Clamping makes the last frame set alpha to exactly 1, and the loop ends after
                // that frame.
                t = Mathf.Clamp01(t);
                renderer.color = new Color(1, 1, 1, t);
                yield return null;
            }
        }
    }
}
