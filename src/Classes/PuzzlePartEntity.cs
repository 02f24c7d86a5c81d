/*
 * Makes a level's puzzle piece collectable. When level settings finish loading, it derives a part
 * id from the current level and hides itself if the current profile already has that part. A tap
 * records the part in the profile, saves it, counts an achievement, plays effects and fades the
 * sprite out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using GartaLin.Services;
using UniRx;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Classes
{
    public class PuzzlePartEntity : MapEntity
    {
        private SpriteRenderer renderer;
        public string partId = string.Empty;
        public override void Awake()
        {
            base.Awake();
            renderer = GetComponent<SpriteRenderer>();
            // partId keeps its initial value until this event arrives, so both the collected check
            // and CollectPuzzle depend on the level service having loaded first.
            OnEvent<LevelSettingsServiceLoadedEvent>().Subscribe(x =>
            {
                var levelService =
                    uFrameKernel.Container.Resolve<LevelSettingsService>();
                var levelNum = levelService.currentLevel;
                partId = GetPartId(levelNum);
                if (IsPuzzleCollected())
                {
                    gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Splits the level number into tens and ones, so 23 gives "2_3"; from 44 upward four is
        /// subtracted first, so 54 becomes 50 and gives "5_0".
        /// </summary>
        public static string GetPartId(int levelNum)
        {
            if (levelNum < 44)
            {
                return $"{levelNum/10}_{levelNum%10}"; 
            }
            else
            {
                levelNum = levelNum - 4;
                return $"{levelNum/10}_{levelNum%10}"; 
            }
        }

        public override void KernelLoaded()
        {
            base.KernelLoaded();
        }

        public override void OnInputDown()
        {
            base.OnInputDown();
            CollectPuzzle();
           
        }

        public void CollectPuzzle()
        {
            Publish(new AchievementCounterEvent {ev = "PUZZLE_FOUND", count = 1});
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            profile.SetPuzzleCollected(partId);
            UserProfileManager.GetInstance().Save();
            Publish(new PlayFXCmd(){fxName = "fx-stars", position = this.transform.position});
            // Disabling the collider stops further taps from collecting the same part again and
            // publishing extra achievement counts.
            GetComponent<Collider2D>().enabled = false;
            SoundManager.GetInstance().PlaySound("take_puzzle");
            this.StartCoroutine(FadeOut());
        }

        /// <summary>
        /// Lowers alpha by the frame time from 1 until it reaches zero or below, which takes about
        /// a second; the object stays active afterwards.
        /// </summary>
        public IEnumerator FadeOut()
        {
            float t = 1.0f;
            while (t > 0)
            {
                t -= Time.deltaTime;
                renderer.color = new Color(1,1,1, t);
                yield return null;
            }
            
        }

        public bool IsPuzzleCollected()
        {
            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            return profile.IsPuzzleCollected(partId);
        }
    }
}
