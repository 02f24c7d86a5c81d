/*
 * Options dialog that binds sliders and toggles to OptionsManager settings. Show records the
 * current value of every option binding, then loads the controls from OptionsManager. The volume
 * sliders and the sound and cursor toggles write to OptionsManager as soon as they change. Apply
 * writes every control to OptionsManager, hides the window and saves. Discard puts the recorded
 * values back through the bindings, undoing those live changes. ShowInGame pushes an "options"
 * input context, and Hide pops a context from the input service.
 */
namespace GartaLin.Components
{
    using GartaLin.Classes;
    using GartaLin.Services;
    using UnityEngine;
    using UnityEngine.Analytics;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;

    public class UIOptionsWindow : BaseWindow
    {
        /// <summary>
        /// Set in Awake so other code can reach the window without a reference.
        /// </summary>
        public static UIOptionsWindow instance;
        public string[] defaults;
        public SoundSlider musicSlider;
        public SoundSlider sfxSlider;
        public Toggle fullscreenToggle;
        public Toggle tutorialToggle;
        public Toggle soundToggle;
        public Toggle systemCursorToggle;

        public override void Awake()
        {
            instance = this;
            base.Awake();
            musicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
            sfxSlider.onValueChanged.AddListener(OnSfxSliderChanged);
            fullscreenToggle.onValueChanged.AddListener(OnFullscreenToggleChanged);
            tutorialToggle.onValueChanged.AddListener(OnTutorialToggleChanged);
            soundToggle.onValueChanged.AddListener(OnSoundToggleChanged);
            systemCursorToggle.onValueChanged.AddListener(OnSystemCursorToggleChanged);

            // Releasing a slider plays a test sound at that slider's value, so the user hears the
            // level they chose.
            musicSlider.OnPointerUpCallback.AddListener(OnSoundTestMusic);
            sfxSlider.OnPointerUpCallback.AddListener(OnSoundTestSfx);

            // The window starts hidden. Awake has already run, so the listeners stay registered
            // when it is shown later.
            gameObject.SetActive(false);
        }

        public void OnSoundTestMusic()
        {
            SoundManager.GetInstance().PlayTestSound(musicSlider.value);
        }

        public void OnSoundTestSfx()
        {
            SoundManager.GetInstance().PlayTestSound(sfxSlider.value);
        }

        public override void Show()
        {
            Analytics.CustomEvent("OptionsEnter");
            base.Show();
            // Defaults must be stored before UpdateStates, because setting the controls fires
            // their change handlers, and those write to OptionsManager.
            StoreDefaults();
            UpdateStates();
        }

        public void ShowInGame()
        {
            uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>().Push("options");
            Show();
        }

        public override void Hide()
        {
            base.Hide();
            if (uFrame.Kernel.uFrameKernel.Container != null){
                InputService service = uFrame.Kernel.uFrameKernel.Container.Resolve<InputService>();
                if (service != null)
                {
                    service.Pop();
                }
            }
        }

        public void StoreDefaults()
        {
            // Both this method and RestoreDefaults fetch the bindings with the same call and pair
            // values by index. This relies on the list keeping the same order and length between
            // Show and Discard.
            OptionBinding[] possibleOptions = OptionsManager.GetPossibleOptions(null);
            defaults = new string[possibleOptions.Length];
            for (int i = 0; i < possibleOptions.Length; i++)
            {
                defaults[i] = possibleOptions[i].GetCurrentValue();
            }
        }

        public void RestoreDefaults()
        {
            OptionBinding[] possibleOptions = OptionsManager.GetPossibleOptions(null);
            for (int i = 0; i < possibleOptions.Length; i++)
            {
                possibleOptions[i].SetValue(this.defaults[i]);
            }
        }

        public void UpdateStates()
        {
            soundToggle.isOn = OptionsManager.SoundEnabled;
            musicSlider.value = OptionsManager.MusicVolume;
            sfxSlider.value = OptionsManager.SFXVolume;
            fullscreenToggle.isOn = OptionsManager.Fullscreen;
            tutorialToggle.isOn = OptionsManager.Tutorial;
            systemCursorToggle.isOn = OptionsManager.SystemCursor;
        }

        public void Apply()
        {
            SoundManager.GetInstance().PlaySound("assign");
            // The sliders and the sound and cursor toggles already wrote their values while the
            // window was open. Fullscreen and tutorial take effect only here.
            OptionsManager.MusicVolume = musicSlider.value;
            OptionsManager.SFXVolume = sfxSlider.value;
            OptionsManager.Fullscreen = fullscreenToggle.isOn;
            OptionsManager.Tutorial = tutorialToggle.isOn;
            OptionsManager.SoundEnabled = soundToggle.isOn;
            OptionsManager.SystemCursor = systemCursorToggle.isOn;
            // The window is hidden before saving. The analytics event then reads the control
            // values, which are unchanged by Hide.
            Hide();
            OptionsManager.SaveOptions();

            // Custom event
            Analytics.CustomEvent("OptionsApply",
                new System.Collections.Generic.Dictionary<string, object>
            {
                { "MusicVolume",musicSlider.value },
                { "SFXVolume",sfxSlider.value },
                { "Fullscreen",fullscreenToggle.isOn },
                { "Tutorial",tutorialToggle.isOn },
                { "SoundEnabled",soundToggle.isOn },
                { "SystemCursor",systemCursorToggle.isOn }
            });
        }

        public void Discard()
        {
               SoundManager.GetInstance().PlaySound("assign");
            // Restoring replaces the values the handlers wrote live, for example a music volume
            // dragged from 0.8 to 0.2 goes back to 0.8.
            RestoreDefaults();
            Hide();
        }

        public void OnMusicSliderChanged(float val)
        {
            OptionsManager.MusicVolume = val;
            // Every slider change also reapplies SoundEnabled from the toggle.
            OptionsManager.SoundEnabled = this.soundToggle.isOn;
        }

        public void OnSfxSliderChanged(float val)
        {
            OptionsManager.SFXVolume = val;
            OptionsManager.SoundEnabled = this.soundToggle.isOn;
        }

        /// <summary>
        /// Fullscreen and tutorial toggles only play a click here. Their values are written only by
        /// Apply.
        /// </summary>
        public void OnFullscreenToggleChanged(bool val)
        {
            SoundManager.GetInstance().PlaySound("assign");
        }

        public void OnTutorialToggleChanged(bool val)
        {
            SoundManager.GetInstance().PlaySound("assign");
        }

        public void OnSoundToggleChanged(bool val)
        {
            OptionsManager.SoundEnabled = val;
            SoundManager.GetInstance().PlaySound("assign");
        }

        public void OnSystemCursorToggleChanged(bool val)
        {
            OptionsManager.SystemCursor = val;
			SoundManager.GetInstance().PlaySound("assign");
        }
    }
}
