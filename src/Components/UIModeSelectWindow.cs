/*
 * Lets the player pick a game mode, stores it in the current profile, saves, and refreshes the
 * difficulty button if one exists.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;

namespace GartaLin.Components
{
    public class UIModeSelectWindow : BaseWindow
    {
        public static UIModeSelectWindow instance;

        public override void Awake()
        {
            base.Awake();
            instance = this;
            this.gameObject.SetActive(false);
        }

        public override void Show()
        {
            base.Show();
        }

        //отдельный метод, поскольку в wrapper'е не видно параметров
        public void SelectHard()
        {
            Select(eGameMode.SUPERHARD);
        }
        /// <summary>
        /// The "normal" choice maps to CHALLENGE, and the hard one above maps to SUPERHARD.
        /// </summary>
        public void SelectNormal()
        {
            Select(eGameMode.CHALLENGE);
        }
        public void SelectRelax()
        {
            Select(eGameMode.RELAX);
        }
        /// <summary>
        /// The profile is saved before the window hides, so the choice is kept even if no
        /// DifficultyButton is in the scene.
        /// </summary>
        public void Select(eGameMode mode)
        {
            UserProfileManager.GetInstance().GetCurrentProfile(true).SetGameMode(mode);
            UserProfileManager.GetInstance().Save();
            var button = GameObject.FindObjectOfType<DifficultyButton>();
            if (button != null)
            {
                button.Setup();
            }

            Hide();
        }
    }
}
