/*
 * Shows the current profile's name in a localized label and opens the profile picker.
 */
namespace GartaLin.Components
{
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.UI;

    internal class UIProfileDisplay : MonoBehaviour
    {
        public static UIProfileDisplay instance;
        private Text text;

        public void Awake()
        {
            instance = this;
            text = GetComponentInChildren<Text>();
            text.text = string.Empty;
        }

        public void Refresh()
        {
            GartaLin.Classes.UserProfile currentProfile = GartaLin.Classes.UserProfileManager.GetInstance().GetCurrentProfile(false);
            // With no current profile, the label is empty.
            text.text = (currentProfile != null) ? GetProfileString(currentProfile.name) : string.Empty;
        }

        private string GetProfileString(string name)
        {
            // The localized format string receives the name as argument {0}.
            return string.Format(TR._("ui.profile.display"), name);
        }

        public void SelectProfile()
        {
			SoundManager.GetInstance().PlaySound("assign");
            UIProfileSelectWindow.instance.Show();
            // The refresh runs after Show, so the slot list matches the current profiles.
            UIProfileSelectWindow.instance.RefreshState();
        }
    }
}
