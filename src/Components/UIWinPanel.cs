/*
 * Runs the level-complete screen. ShowAdvanced records the score and unlocks the next level in the
 * saved profile. It reports completion to analytics, fades the window and a black backdrop in, and
 * counts up stars, time points, resource points and their total in a coroutine. Puzzle pieces show
 * according to what the profile has collected. ExitMap and Restart load the next map scene or
 * reload the level through the preloader.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GartaLin.Services;
using uFrame.Kernel;
using GartaLin.Classes;
using UnityEngine.Analytics.Experimental;
using System.Collections.Generic;
using GartaLin.Utils;
using Assets.Game.Components;


namespace GartaLin.Components
{
    public class UIWinPanel : BaseWindow
    {
        public GameObject[] puzzleObjects;
        public Text currentTimeText;
        public Text bestTimeText;
        public Text bestResourcesText;
        public Text allPointsText;
                
        public Image[] stars;

        InputService inputService;
		
		public override void Awake(){
			base.Awake ();

            for(int i = 0; i < stars.Length; i++){
                stars[i].gameObject.SetActive(false);
            }
        }
		
        public override void KernelLoaded(){
            base.KernelLoaded();

            inputService = uFrameKernel.Container.Resolve<InputService>();
            // Starts hidden once the input service is resolved, because Show and Hide need it.
            gameObject.SetActive(false);
        }
		
		public override void Show(){
            gameObject.SetActive(true);         
            group.alpha = 0.0f;
            // fade in this window
            iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "onupdate", "OnAlphaUpdate", "time", .2f));
            group.interactable = true;
            group.blocksRaycasts = true;

            // Matched by the Pop in Hide.
            inputService.Push("ui-win-panel");
		}

        public string FormatTime(int time){
            string minutesStr = (time / 60).ToString();
            string secondsStr = (time % 60).ToString();
            
            // Pads both parts to two digits: 125 gives "02:05". From 100 minutes on, minutes have
            // three digits; 6000 gives "100:00".
            for(;minutesStr.Length < 2; minutesStr = "0" + minutesStr);
            for(;secondsStr.Length < 2; secondsStr = "0" + secondsStr);

            return string.Format("{0}:{1}", minutesStr, secondsStr);
        }

        public void ShowAdvanced(int starCount, int time, int points, int realTime){
            int levelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            Publish(new ScoreData() { starsCount = starCount, time = time, pointsCount = points });

            var profile = UserProfileManager.GetInstance().GetCurrentProfile(forceCreate: true);
            int nextLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel + 1;
            // Level 40 unlocks 44 and level 53 unlocks 53 itself; any other level unlocks the next
            // number. The unlock is stored under a mode-prefixed key and saved at once.
            if(nextLevel == 40){
                nextLevel = 44;
            }
            if(nextLevel == 54){
                nextLevel = 53;
            }
            profile.storage[profile.MODE_PREFIX(UILevelMapAdvancedButton.GetLevelKey(nextLevel))] = true;            
            UserProfileManager.GetInstance().Save();

            AnalyticsEvent.LevelComplete(
                levelId,
                levelId.ToString(),
                new Dictionary<string, object>{
                    {"level", levelId.ToString() },
                    {"stars", starCount },
                    {"time", time},
                });

            // The shown time uses realTime, while ScoreData and analytics get time.
            string currentTimeStr = FormatTime(realTime);

            currentTimeText.text = Utils.Template._(TR._("ui.winpanel.currenttimetext"), new Dictionary<string, string>{
                {"time", currentTimeStr},
            });

            Show();
            StartCoroutine(WinPanelShow(starCount, uFrameKernel.Container.Resolve<LevelTimeService>().GetTimePoints(), uFrameKernel.Container.Resolve<LevelTimeService>().GetResourcesPoints()));
            StartCoroutine(_BlackFade());

            for(int i = 0; i < puzzleObjects.Length; i++){               
                // Levels 40 to 44 and 54 hide every puzzle object. Other levels show all of them
                // if this level's part was collected, and hide all if not.
                if( 
                    (levelId >= 40 && levelId <= 44) ||
                    levelId == 54
                ){
                    puzzleObjects[i].SetActive(false);
                }
                else{
                    string id = PuzzlePartEntity.GetPartId(levelId);
                    puzzleObjects[i].SetActive(profile.IsPuzzleCollected(id));
                }
            }
        }

        IEnumerator _BlackFade(){
            // This local group is the child "black-panel", not the window's own group. At 0.5
            // alpha per second, it is opaque after 2 seconds.
            var group = transform.Find("black-panel").GetComponent<CanvasGroup>();
            group.alpha = 0;

            while(group.alpha < 1f){
                group.alpha += Time.deltaTime * 0.5f;
                yield return null;
            }
        }

        public void Leaderboard(){
            UISimpleLeaderboardWindow.instance.Show();
        }

		IEnumerator WinPanelShow(int starCount, int timePoints, int resourcePoints){
            int tSpeed = 10;
            for (int i = 0; i < starCount; i++) {
                SoundManager.GetInstance().PlaySound("star_show");
                // Stars appear 0.3 seconds apart, one per starCount.
                stars[i].gameObject.SetActive(true);
                yield return new WaitForSeconds(0.3f);
            }

            int timePointsLocal = 0;
            while (timePointsLocal != timePoints) {
                // Each counter rises 10 per frame and is clamped at its target: 35 shows 10, 20,
                // 30, 35.
                timePointsLocal += tSpeed;
                timePointsLocal = Mathf.Clamp(timePointsLocal, 0, timePoints);
                bestTimeText.text = timePointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(1f);

            int resourcePointsLocal = 0;
            while (resourcePointsLocal != resourcePoints) {
                resourcePointsLocal += tSpeed;
                resourcePointsLocal = Mathf.Clamp(resourcePointsLocal, 0, resourcePoints);
                bestResourcesText.text = resourcePointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(1f);

            int allPointsLocal = 0;
            // The last counter runs to the sum of both point values.
            while (allPointsLocal != resourcePoints + timePoints) {
                allPointsLocal += tSpeed;
                allPointsLocal = Mathf.Clamp(allPointsLocal, 0, resourcePoints + timePoints);
                allPointsText.text = allPointsLocal.ToString();
                yield return new WaitForEndOfFrame();
            }
		}

        public override void Hide()
        {
            base.Hide();
            inputService.Pop();
        }

        public void ExitMap(){   
            if(PreloaderService.instance != null){
                int levelId = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                // Sets the profile flag to move the map forward, then loads the scene chosen for
                // the level just finished.
                UserProfileManager.GetInstance().GetCurrentProfile(true).SetMoveMapForward(true);
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetNextSceneAfterLevel(levelId), true);
            }
        }

        public void Restart(){
            if(PreloaderService.instance != null){
                // Reloads the current level by its scene name "level<N>".
                PreloaderService.instance.LoadScene(string.Format("level{0}", uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel), true);
            }
        }

        public void Update(){
        }
    }
}
