/*
 * Shows the sprite for the current profile's game mode on the button's Image: easy for RELAX,
 * normal for CHALLENGE, hard for SUPERHARD. Setup runs in Awake and is public so it can run again.
 */
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components {
    public class DifficultyButton : MonoBehaviour {

        public Sprite easy;
        public Sprite normal;
        public Sprite hard;

        public void Awake() {
            Setup();
        }

        public void Setup() {
            var mode = GetGameMode();
            // Any other mode leaves the current sprite unchanged.
            if (mode == eGameMode.RELAX) {
                GetComponent<Image>().sprite = easy;
            } else if (mode == eGameMode.CHALLENGE) {
                GetComponent<Image>().sprite = normal;
            } else if (mode == eGameMode.SUPERHARD) {
                GetComponent<Image>().sprite = hard;
            }
        }

        /// <summary>
        /// Falls back to RELAX, and so the easy sprite, when there is no profile manager or current
        /// profile.
        /// </summary>
        public eGameMode GetGameMode() {
            var manager = UserProfileManager.GetInstance();
            if (manager != null) {
                var profile = manager.GetCurrentProfile(false);
                if (profile != null) {
                    return profile.GetGameMode();
                }
            }
            return eGameMode.RELAX;
        }
    }
}
