/*
 * Dialog for naming and creating a user profile. Every edit to the input field is filtered down to
 * word characters, dots, underscores and digits. Enter or the create button checks the name. A
 * duplicate name or an empty name shows a message. Otherwise the profile is created and selected,
 * the profile windows are refreshed and closed, and mode selection opens.
 */
namespace GartaLin.Components
{
    using System;
    using System.Text.RegularExpressions;
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIProfileCreateWindow : BaseWindow
    {
        public static UIProfileCreateWindow instance;
        private InputField inputField;
        /// <summary>
        /// True only between Show and Hide, so Enter is handled only while the dialog is open.
        /// </summary>
        private bool _isShow;

        public override void Awake()
        {
            base.Awake();

            instance = this;
            inputField = GetComponentInChildren<InputField>();
            inputField.onValueChanged.AddListener(OnValueChanged);
            gameObject.SetActive(false);
        }

        private void OnValueChanged(string value)
        {
            // Removes every character outside the allowed set. For example "my name!" becomes
            // "myname", which also strips spaces.
            value = Regex.Replace(value, @"[^\w\._\d]", string.Empty);

            // Writing the text fires onValueChanged again. On that second pass the filtered value
            // equals the text, so the guard stops the loop.
            if (inputField.text != value){
                inputField.text = value;
            }
        }

        public override void Show()
        {
            base.Show();
            inputField.text = string.Empty;
            inputField.Select();
            _isShow = true;
        }

        public override void Hide()
        {
            _isShow = false;
            base.Hide();
        }

        public void Update()
        {
            if (_isShow){
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)){
                    Create();
                }
            }
        }

        public bool IsValid(string profile)
        {
            // Rejects null, empty and all-space names. Because the filter strips spaces, input
            // that is only spaces ends up empty.
            return !string.IsNullOrEmpty(profile) && profile.Replace(" ", string.Empty).Length > 0;
        }

        public void Cancel()
        {
            Hide();
        }

        public void Create()
        {
			SoundManager.GetInstance().PlaySound("assign");
            if (IsValid(inputField.text))
            {
                string profileName = inputField.text.Trim();
                {
                    // A name that already exists opens a message dialog and leaves this window
                    // open.
                    if (GartaLin.Classes.UserProfileManager.GetInstance().GetProfile(profileName) != null)
                    {
                        UIMessageWindow.instance.ShowDialog(TR._("ui.message.alreadyexistsprofile"), null);
                    }
                    else
                    {
                        GartaLin.Classes.UserProfileManager.GetInstance().CreateProfile(profileName);
                        // The new profile is looked up by name again, so the object selected is
                        // the one the manager now holds.
                        GartaLin.Classes.UserProfileManager.GetInstance().SelectProfile(GartaLin.Classes.UserProfileManager.GetInstance().GetProfile(profileName));
                        UIProfileSelectWindow.instance.RefreshState();


                        UIProfileDisplay.instance.Refresh();
                        Hide();
                        // Cancel on the select window resets its selected index to the new current
                        // profile and hides it, before the mode window opens.
                        UIProfileSelectWindow.instance.Cancel();
                        UIModeSelectWindow.instance.Show();
                    }
                }
            }
            else
            {
                UIMessageWindow.instance.ShowDialog(TR._("ui.message.wrongprofilename"), null);
            }
        }
    }
}
