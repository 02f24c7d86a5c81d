/*
 * Static store of player settings: each option property reads and writes a key in
 * UserProfileManager.storage, and several setters also push the value to the audio mixers, the
 * cursor or the screen. LoadOptions runs at startup and does one of two things. It either
 * re-assigns every stored value to its own property so the setters apply it again, or it writes
 * defaults and saves. Command-line flags then override the display and window mode. Option
 * attributes on the properties let GetPossibleOptions build bindings by reflection, the coroutines
 * replay resolution writes one frame apart for monitor switching, and PreprocessVolume turns 0–100
 * volumes into mixer decibels.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using GartaLin.Components;
using GartaLin.Services;

namespace GartaLin.Classes
{
    public static class OptionsManager
    {
        /// <summary>
        /// When true, the Tutorial getter reports false whatever is stored, without changing the
        /// stored flag.
        /// </summary>
        public static bool isTestMode;

        #region Audio
        /// <summary>
        /// Stored on a 0–100 scale; the setter divides by 100 before PreprocessVolume, so the
        /// default 80 becomes 0.8 and reaches the mixer as -10 dB.
        /// </summary>
        [VolumeOption("_OPTIONS_C_GAME", "_MUSIC_VOLUME")]
        public static float MusicVolume
        {
            get { return UserProfileManager.GetStorageFloat("music_volume"); }
            set
            {
                UserProfileManager.storage["music_volume"] = value;
                // audio filters takes volume of destination value in scale which depends on master value
                Debug.Log("Change music volume: " + value);
                SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(value / 100f));
            }
        }
        
        [VolumeOption("_OPTIONS_C_GAME", "_COMMON_VOLUME")]
        public static float CommonVolume
        {
            get { return UserProfileManager.GetStorageFloat("common_volume"); }
            set
            {
                // Only stored; unlike the music and effects setters, nothing is sent to a mixer
                // here.
                UserProfileManager.storage["common_volume"] = value;
            }
        }
        
        [VolumeOption("_OPTIONS_C_GAME", "_SFX_VOLUME")]
        public static float SFXVolume
        {
            get { return UserProfileManager.GetStorageFloat("sfx_volume"); }
            set
            {   
                // audio filters takes volume of destination value in scale which depends on master value
                UserProfileManager.storage["sfx_volume"] = value;
                // Same conversion as music: e.g. 50 becomes 0.5, remapped to -40 + 0.3*40/0.8 =
                // -25 dB.
                SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(value / 100f));
            }
        }
        
        [BoolOption("_OPTIONS_C_GAME", "_SOUND_ENABLED")]
        public static bool SoundEnabled
        {
            get { return UserProfileManager.GetStorageBool("sound_enabled"); }
            set
            {
                UserProfileManager.storage["sound_enabled"] = value;

                // Muting drives both mixers to -80 dB, the bottom of the PreprocessVolume range,
                // without touching the stored volumes, so turning sound back on restores them from
                // storage.
                if (!value)
                {
                    SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", -80);
                    SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", -80);
                }
                else
                {
                    SoundManager.GetInstance().musicMixer.audioMixer.SetFloat("MusicVolume", PreprocessVolume(MusicVolume / 100f));
                    SoundManager.GetInstance().sfxMixer.audioMixer.SetFloat("SFXVolume", PreprocessVolume(SFXVolume / 100f));
                }
            }
        }
        #endregion

        #region Game
        // Bool options
        [BoolOption("_OPTIONS_C_GAME", "_TUTORIAL_ENABLED")]
        public static bool Tutorial
        {
            get { return UserProfileManager.GetStorageBool("tutorial") && !isTestMode; }
            set { UserProfileManager.storage["tutorial"] = value; }
        }
        
        // Bool options
        [BoolOption("_OPTIONS_C_GAME", "_SYSTEM_CURSOR")]
        public static bool SystemCursor
        {
            get { return UserProfileManager.GetStorageBool("systemcursor"); }
            set
            {
                // Stored before the cursor changes; true hands the cursor back to the operating
                // system by passing a null texture.
                UserProfileManager.storage["systemcursor"] = value;
                if(value)
                {
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                }
                else
                {
                    // The custom cursor texture is loaded from Resources each time false is
                    // assigned, with the hotspot given as (0.22, 0.93).
                    Cursor.SetCursor(Resources.Load("Cursor/mouse_cursor") as Texture2D, new Vector2(0.22f, 0.93f), CursorMode.ForceSoftware);
                }
            }
        }
        #endregion

        #region Resolution, FPS
        /// <summary>
        /// Set to true only at the very end of LoadOptions, after defaults and command-line
        /// overrides are applied.
        /// </summary>
        public static bool isLoaded = false;


        /// <summary>
        /// Compares against the current screen resolution with strict inequalities, so a size equal
        /// to the screen on either axis does not fit: on a 1280x1024 screen, 1280x1024 and 1280x800
        /// fail and 1024x768 fits.
        /// </summary>
        public static bool IsResolutionFit(int width, int height)
        {
            int maxWidth = Screen.currentResolution.width;
            int maxHeight = Screen.currentResolution.height;
            return (maxWidth > width && maxHeight > height);
        }

        [FullscreenOption("_OPTIONS_C_VIDEO", "_OPTION_FULLSCREEN")]
        public static bool Fullscreen
        {
            get { return UserProfileManager.GetStorageBool("Fullscreen"); }
            set
            {
                // Turning fullscreen on uses the last entry of Screen.resolutions; when that array
                // is empty the screen is left as it is, yet the flag below is still stored.
                if (value)
                {
                    Resolution[] resolutions = Screen.resolutions;

                     // set fullscreen resolution with native screen size 
                     if (resolutions.Length > 0)
                     {
                         Screen.SetResolution(resolutions[resolutions.Length - 1].width, resolutions[resolutions.Length - 1].height, value);
                     }
                }
                else
                {
                    Resolution virtualResolution = Screen.currentResolution; // take this for screeen size

                    // on windowed mode set it to maximum possible windowed resolution
                    Resolution windowedResolution;
                    Resolution[] goResolutions = new Resolution[5] {
                        new Resolution() { width = 800, height = 600 },
                        new Resolution() { width = 1024, height = 600 },
                        new Resolution() { width = 1024, height = 768 },
                        new Resolution() { width = 1280, height = 800 },
                        new Resolution() { width = 1280, height = 1024 }
                    };

                    bool found = false;

                    // Scans the fixed list from largest to smallest and applies the first size
                    // that fits, so the window gets the biggest listed size that is smaller than
                    // the screen.
                    for (int i = goResolutions.Length - 1; i >= 0; i--)
                    {
                        if (IsResolutionFit(goResolutions[i].width, goResolutions[i].height))
                        {
                            windowedResolution = goResolutions[i];

                            Screen.SetResolution(windowedResolution.width, windowedResolution.height, value);
                            found = true;
                            break;
                        }
                    }
                    if(!found)
                    {
                        if (UIMessageWindow.instance != null)
                        {
                        }
                    }
                }
                // Stored after the screen change, whichever branch ran and whether or not a size
                // was found.
                UserProfileManager.storage["Fullscreen"] = value;
             }
        }

        [DisplayOption("_OPTIONS_C_VIDEO", "_OPTION_DISPLAY")]
        public static int DisplayNumber
        {
            // Only stored; this setter makes no display change.
            get { return UserProfileManager.GetStorageInt("DisplayNumber"); }
            set
            {
                UserProfileManager.storage["DisplayNumber"] = value;
            }
        }

        [ResolutionOption("_OPTIONS_C_VIDEO", "_OPTION_RESOLUTION")]
        public static string Resolution
        {
            get { 
                string resolutionStr = UserProfileManager.GetStorageString("Resolution");

                // A missing or empty stored value falls back to the current window size, e.g.
                // "1920x1080".
                if(string.IsNullOrEmpty(resolutionStr))
                {
                    resolutionStr = Screen.width + "x" + Screen.height;
                }

                return resolutionStr;
            }
            set
            {
                // The value must have the form WIDTHxHEIGHT: a string without 'x' or with
                // non-numeric parts throws here, before the store below, so malformed input never
                // reaches storage.
                string[] temp = value.Split('x');
                int wScreen = Int32.Parse(temp[0]);
                int hScreen = Int32.Parse(temp[1]);
                
                UserProfileManager.storage["Resolution"] = value;
            }
        }

        #endregion

        /// <summary>
        /// Assigns defaults through the setters, so the mixers, screen and cursor are updated too;
        /// it does not save, which callers do separately as LoadOptions does.
        /// </summary>
        public static void ResetToDefaultOptions()
        {
            OptionsManager.MusicVolume = 80;
            OptionsManager.CommonVolume = 80f;
            OptionsManager.SFXVolume = 80f;

            Resolution fullscreenResolution = Screen.currentResolution;
            // The default resolution string is the current desktop size, e.g. "1920x1080".
            OptionsManager.Resolution = fullscreenResolution.width + "x" + Screen.currentResolution.height;
            OptionsManager.Fullscreen = true;

            OptionsManager.Tutorial = true;

            // Sound is enabled after the volumes are written, so its setter pushes both mixer
            // levels again from the values just stored.
            OptionsManager.SoundEnabled = true;
            OptionsManager.SystemCursor = false;
            OptionsManager.DisplayNumber = 0;
        }

        public static void LoadOptions()
        {
            UserProfileManager profile = UserProfileManager.GetInstance();

            // The options_initialized key marks that defaults were written once; its presence
            // alone decides between applying stored values again and resetting.
            if (UserProfileManager.storage.ContainsKey("options_initialized")) // has options been initialized
            {
                // load current volume from settings and set it in audio mixers for actual volume setup
                Debug.Log("Load saved options!");
                Debug.Log(MusicVolume);
                // Each self-assignment runs the property's setter with the stored value, pushing
                // it to the mixers, cursor or screen; the values themselves do not change.
                MusicVolume = MusicVolume;
                CommonVolume = CommonVolume;
                SFXVolume = SFXVolume;

                // Resolution is not restored from storage: it is overwritten with the current
                // desktop size on every load.
                Resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;
                Fullscreen = OptionsManager.Fullscreen;

                Tutorial = Tutorial;

                // Applied after the volumes, so when sound is off its -80 dB writes win over the
                // volume setters that ran just before.
                SoundEnabled = SoundEnabled;
                SystemCursor = SystemCursor;
                DisplayNumber = DisplayNumber;
                
            }
            else
            {
                // set and store default options values (all flags are set to default)
                UserProfileManager.storage["options_initialized"] = true;
                // The flag is written before the reset, and SaveOptions persists both, so the next
                // launch takes the other branch.
                ResetToDefaultOptions();
                SaveOptions();
            }
                    
    
            // Command-line overrides are applied after the stored options and saved at once, so
            // they also persist to later launches.
            string[] args = System.Environment.GetCommandLineArgs();

            if(args!=null)
            {
                for (int i = 0; i < args.Length; i++) {
                    // Matches any argument starting with --display and reads the next argument as
                    // the index; e.g. "--display 1" stores 1, while a missing or non-integer value
                    // is ignored.
                    if(args[i].StartsWith("--display")) {
                        if(i+1 < args.Length) {
                            int display = 0;
                            if(int.TryParse(args[i+1], out display)) {
                                DisplayNumber = display;
                                UserProfileManager.GetInstance().Save();
                            }
                        }
                    }
                    // Forces windowed mode through the Fullscreen setter, which picks the largest
                    // listed window size that fits the screen.
                    if(args[i] == "--windowed") {
                        Fullscreen = false;
                        UserProfileManager.GetInstance().Save();
                    }
                }
            }

            isLoaded = true;
        }

        public static void SaveOptions()
        {
            UserProfileManager profile = UserProfileManager.GetInstance();
            profile.Save();
        }

        /// <summary>
        /// Collects every public static property of this class that carries a BaseOption-derived
        /// attribute, inherited ones included, and wraps each match in an OptionBinding. A null or
        /// empty tag keeps all of them; otherwise only attributes whose GetTag equals the tag are
        /// kept. A property with two such attributes yields two bindings.
        /// </summary>
        public static OptionBinding[] GetPossibleOptions(string tag = null)
        {
            List<OptionBinding> result = new List<OptionBinding>();

            Type optionsType = typeof(OptionsManager);
            PropertyInfo[] props = optionsType.GetProperties(BindingFlags.Public | BindingFlags.Static);

            foreach (var prop in props)
            {
                var attrs = prop.GetCustomAttributes(typeof(BaseOption), true);

                foreach (var attr in attrs)
                {
                    if (attr is BaseOption)
                    {
                        if(string.IsNullOrEmpty(tag) || tag == (attr as BaseOption).GetTag())
                        {
                            result.Add(new OptionBinding(prop, attr as BaseOption, optionsType));
                        }
                        else
                        {
                        }
                    }
                }
            }

            return result.ToArray();
        }

        // Monitor and display-related stuff
        public static void SetMonitorIndex(int newMonitorIndex)
        {
            // The PlayerPrefs key UnitySelectMonitor holds the current monitor index, default 0;
            // nothing happens unless the requested index differs and fullscreen is stored as on.
            if (PlayerPrefs.GetInt("UnitySelectMonitor", 0) != newMonitorIndex)
            {
                // do monitor switching only in fullscreen
                if (Fullscreen)
                {
                    PlayerPrefs.SetInt("UnitySelectMonitor", newMonitorIndex);

                    // Display.displays is indexed directly, so the index must be below the number
                    // of connected displays.
                    Display display = Display.displays[newMonitorIndex];

                    int resWidth = display.systemWidth;
                    int resHeight = display.systemHeight;

                    // The chosen monitor's native size is written as the resolution string, e.g. a
                    // 2560x1440 display gives "2560x1440".
                    Resolution = resWidth + "x" + resHeight;
                }
            }
            else
            {
                if (Fullscreen && !Screen.fullScreen)
                {
                }
            }
        }

        /// <summary>
        /// Coroutine to be run through StartCoroutine. It waits one frame, then, with several
        /// displays and a fullscreen window, hops to another monitor (1 when idx is 0, otherwise 0)
        /// and back to idx. Each hop runs SwitchDisplay to completion before continuing. The
        /// resolution string read at the start is written back at the end, whatever the hops set.
        /// </summary>
        public static IEnumerator FalloffSwitching(int idx)
        {
            // just wait
            yield return null;
            string storedResolution = Resolution;

            if (Display.displays.Length > 1 && Screen.fullScreen) // live applying works only for fullscreen windows
            {
                // first monitor switching to prepare display for actual switching
                int switchIdx = idx == 0 ? 1 : 0;
                
                // detect monitor resolution and set it
                PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);
                
                Display display = Display.displays[switchIdx];

                int resWidth = display.systemWidth;
                int resHeight = display.systemHeight;
                
                Resolution = resWidth + "x" + resHeight;

                // actually do monitor switching
                yield return SwitchDisplay(switchIdx);

                // restore back
                switchIdx = idx;

                PlayerPrefs.SetInt("UnitySelectMonitor", switchIdx);

                display = Display.displays[switchIdx];

                resWidth = display.systemWidth;
                resHeight = display.systemHeight;

                Resolution = resWidth + "x" + resHeight;

                // actually do monitor switching
                yield return SwitchDisplay(switchIdx);
            }

            yield return null;

            Resolution = storedResolution;
        }

        /// <summary>
        /// Writes the resolution string in a fixed sequence, one frame apart: the target display's
        /// native size, then 1024x768, then the value read at the start, so after the last frame
        /// Resolution is back to what it was.
        /// </summary>
        public static IEnumerator SwitchDisplay(int idx)
        {
            yield return null;
            yield return null;

            string storedResolution = Resolution;

            yield return null;

            // just switch it back when required monitor resolution is already set, to prevent scene/layer/display reinitialization, must work with update flow!
            Resolution = Display.displays[idx].systemWidth + "x" + Display.displays[idx].systemHeight;

            yield return null;


            // reset resolution
            Resolution = "1024x768";

            yield return null;
            
            // and come back to default
            Resolution = storedResolution;

            yield return null;
        }
        
        // Sound-related stuff
        public static float PreprocessVolume(float volume)
        {
            // Maps a 0–1 volume to decibels in two linear pieces: 0–0.2 covers -80 to -40 dB and
            // 0.2–1 covers -40 to 0 dB, so low settings fall off faster. E.g. 0.1 gives -60, 0.2
            // gives -40 where the pieces meet, and 0.8 gives -10; inputs above 1 extrapolate above
            // 0 dB.
            if (volume > 0.2f)
            {
                return Remap(volume, 0.2f, 1f, -40f, 0f);
            }
            else
            {
                return Remap(volume, 0f, 0.2f, -80f, -40f);
            }
        }
        
        /// <summary>
        /// Linear map of value from [low1, high1] onto [low2, high2]; values outside the source
        /// range are extrapolated, not clamped, and the source range must not have zero width.
        /// </summary>
        private static float Remap(float value, float low1, float high1, float low2, float high2)
        {
            return low2 + (value - low1) * (high2 - low2) / (high1 - low1);
        }
    }
}
