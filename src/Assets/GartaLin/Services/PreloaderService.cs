using GartaLin.Classes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GartaLin.Services
{
    // Lives in the `init` scene and outlives every scene after it: loads the config database, selects the language,
    // loads the profiles and the options, keeps the SoundManager, then opens the main menu.
    // Every scene change after that goes through LoadScene; level guides are handed out by GetGuide.
    public class PreloaderService : MonoBehaviour
    {
        public static PreloaderService instance;

        public string firstScene = "mainmenu";

        // Guide pages of each level (UIGuideWindow), by level number; a level without one has no guide.
        public GuideAsset[] guides = new GuideAsset[0];

        public void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            ConfigDatabase.GetProjectInstance();
            TranslationsDataBase.SelectLanguage();
            UserProfileManager.GetInstance();
        }

        // After every Awake of the scene: the options set the SoundManager's mixers.
        public void Start()
        {
            if (instance != this)
                return;

            var soundManager = SoundManager.GetInstance();
            if (soundManager != null)
                DontDestroyOnLoad(soundManager.gameObject);

            if (!OptionsManager.isLoaded)
                OptionsManager.LoadOptions();

            LoadScene(firstScene);
        }

        public void LoadScene(string name)
        {
            LoadScene(name, false);
        }

        // `reset` when leaving a level (or a puzzle, or the leaderboards): what that scene changed in the objects
        // that stay is put back: normal game speed (bot, debug speed-up), sounds unmuted (pause menu), and its
        // looping sounds stopped (nothing else would stop them once their owners are gone).
        public void LoadScene(string name, bool reset)
        {
            if (reset)
            {
                Time.timeScale = 1f;

                var soundManager = SoundManager.GetInstance();
                if (soundManager != null)
                {
                    soundManager.Toggle(true);
                    for (int i = 0; i < soundManager.playingSounds.Count; i++)
                    {
                        if (soundManager.playingSounds[i].GetSource().loop)
                            soundManager.playingSounds[i].Stop();
                    }
                }
            }

            SceneManager.LoadScene(name);
        }

        public GuideAsset GetGuide(int level)
        {
            if (level >= 0 && level < guides.Length)
                return guides[level];

            return null;
        }
    }
}
