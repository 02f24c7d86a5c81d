/*
 * Keeps a single boot object alive across scene loads. The first instance keeps itself and calls
 * into the config, translation and profile managers in Awake. In Start it keeps the SoundManager
 * alive, loads options if needed and opens firstScene. A later copy destroys itself in Awake.
 * Scene changes go through LoadScene, which can restore shared state before loading.
 */
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GartaLin.Services
{
    public class PreloaderService : MonoBehaviour
    {
        public static PreloaderService instance;

        public string firstScene = "mainmenu";

        public GuideAsset[] guides = new GuideAsset[0];

        public void Awake()
        {
            // Unity's == treats a destroyed instance as null, so a new copy can take over once the
            // old one is gone.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            // Return values are discarded; these calls run here so they happen once, before the
            // first scene loads.
            ConfigDatabase.GetProjectInstance();
            TranslationsDataBase.SelectLanguage();
            UserProfileManager.GetInstance();
        }

        public void Start()
        {
            // Guards a duplicate whose Destroy from Awake has not taken effect before Start runs.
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

        // `reset`: what the scene left changed in the objects that stay (speed, mute, looping sounds) is put back.
        public void LoadScene(string name, bool reset)
        {
            // Only looping sounds are stopped; one-shot sounds keep playing into the next scene.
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

        /// <summary>
        /// Returns null for a level outside the guides array.
        /// </summary>
        public GuideAsset GetGuide(int level)
        {
            if (level >= 0 && level < guides.Length)
                return guides[level];

            return null;
        }
    }
}
