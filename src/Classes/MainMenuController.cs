/*
 * Runs the main menu. Awake sends the player to the init scene when no preloader exists; otherwise
 * it picks the language. Start records the screen visit, asks for a profile if none exists, loads
 * options once and refreshes the profile display. The public methods are button handlers that play
 * the "assign" sound and open a window or load a scene through PreloaderService.
 */
using System.Collections;
using System.Collections.Generic;
using GartaLin.Components;
using GartaLin.Services;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using uFrame.Kernel;

namespace GartaLin.Classes
{
    public class MainMenuController : uFrameComponent
    {
        public void Awake()
        {
            // Without a PreloaderService instance, the init scene loads and language selection is
            // skipped.
            if (PreloaderService.instance == null)
            {
                Application.LoadLevel("init");
                return;
            }

            TranslationsDataBase.SelectLanguage();
        }

        protected override IEnumerator Start()
        {
            AnalyticsEvent.ScreenVisit("menu");

            SoundManager.GetInstance().PlaySound("assign");

            var upm = UserProfileManager.GetInstance();
            // With no current profile, the profile creation window opens.
            if (upm.GetCurrentProfile(false) == null)
            {
                UIProfileCreateWindow.instance.Show();
            }

            // Options load only once, guarded by isLoaded.
            if (!OptionsManager.isLoaded)
            {
                OptionsManager.LoadOptions();
            }

            FindObjectOfType<UIProfileDisplay>().Refresh();
            // Start is not an iterator, so the setup above runs at once when it is called; only
            // the base enumerator is handed back.
            return base.Start();
        }

        public void ChangeDifficulty()
        {
            UIModeSelectWindow.instance.Show();
        }

        public void LoadLevel()
        {
            SoundManager.GetInstance().PlaySound("assign");

            var profile = UserProfileManager.GetInstance().GetCurrentProfile(true);
            // The first play adds the "played" key, saves and opens comics1; later plays go
            // straight to the map scene.
            if (profile.storage.ContainsKey("played"))
            {
                PreloaderService.instance.LoadScene(UIGlobalMapWindow.GetMapScene());
            }
            else
            {
                profile.storage.Add("played", true);
                UserProfileManager.GetInstance().Save();
                PreloaderService.instance.LoadScene("comics1");
            }
        }

        public void Options()
        {
            SoundManager.GetInstance().PlaySound("assign");
            UIOptionsWindow.instance.Show();
        }

        public void Credits()
        {
            SoundManager.GetInstance().PlaySound("assign");
            PreloaderService.instance.LoadScene("titles");
        }

        public void Wallpapers()
        {
            UIWallpapersWindow.instance.Show();
        }

        public void Exit()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // Confirming quits the application; cancelling does nothing.
            UIPromptWindow.instance.ShowPrompt(TR._("ui.mainmenu.prompt.sureexit"), () => Application.Quit(), () => { });
        }


    }
}
