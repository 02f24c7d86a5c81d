/*
 * Keeps per-player save data and app-wide settings on disk under the local application data
 * folder. Each UserProfile holds a Hashtable of flags, counters and records, and its getters fall
 * back to a default when a key is absent. UserProfileManager is a lazily created singleton. Its
 * constructor reads profiles.dat (a list of names), then each profile's profile.dat from a folder
 * named by GetHash of the name, then settings.dat into the static storage table. Save writes the
 * same three kinds of files back, and the methods that change the profile list call it themselves.
 * WallpapersWin32 sets the Windows desktop wallpaper through the registry and
 * SystemParametersInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using GartaLin.Services;
using GartaLin.Utils;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// Written as one object per profile by UserProfileManager.Save; SelectProfile keeps selected
    /// true on at most one profile in the list.
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        public bool selected;
        public string name;
        /// <summary>
        /// Values are bools, ints, floats or strings, and each typed getter casts, so reading a key
        /// through a getter of another type throws InvalidCastException.
        /// </summary>
        public Hashtable storage = new Hashtable();

        public UserProfile(string name)
        {
            this.name = name;
        }


        /// <summary>
        /// Every mode-dependent key gets the fixed text "NO_PREFIX" in front, e.g. "castle_2" is
        /// stored as "NO_PREFIXcastle_2"; achievement, puzzle, spell, counter and game-mode keys
        /// are stored without it.
        /// </summary>
        public string MODE_PREFIX(string key)
        {
            return "NO_PREFIX" + key;
        }

        public void SetMoveMapForward(bool flag)
        {
            storage["move_map_forward"] = flag;
        }

        public bool GetMoveMapForward()
        {
            return GetStorageBool("move_map_forward");
        }

        /// <summary>
        /// Only the presence of the key is checked, not its stored value.
        /// </summary>
        public bool IsCastlePartOpened(int part)
        {
            string key = MODE_PREFIX(string.Format("castle_{0}", part));
            return storage.ContainsKey(key);
        }

        public void SetCastlePartOpened(int part)
        {
            string key = MODE_PREFIX(string.Format("castle_{0}", part));
            storage[key] = true;
        }

        /// <summary>
        /// Returns 0 when the level has no best-time record; a stored value must be an int.
        /// </summary>
        public int GetTime(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestTimeRecord(level));
            if (storage.ContainsKey(key))
                return (int) storage[key];
            return 0;
        }

        /// <summary>
        /// Always false, whatever castle parts are stored.
        /// </summary>
        public bool IsNeedOpenCastle()
        {
            return false;
        }

        public void UnlockAchievement(string name)
        {
            storage["ac_" + name] = true;
        }

        public bool IsAchievementUnlocked(string name)
        {
            return storage.ContainsKey("ac_" + name);
        }

        /// <summary>
        /// GetStorageObject yields default(int), that is 0, when no star record exists.
        /// </summary>
        public int GetStars(int level)
        {
            return GetStorageObject<int>(MODE_PREFIX(ScoreService.GetKeyBestStarsRecord(level)));
        }

        public int GetScore(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            if (storage.ContainsKey(key))
                return (int) storage[key];
            return 0;
        }

        public void SetPuzzleCollected(string partId)
        {
            storage["puzzle_" + partId] = true;
        }

        /// <summary>
        /// A level counts as passed once a best-points key exists for it, whatever the score.
        /// </summary>
        public bool IsLevelPassed(int level)
        {
            string key = MODE_PREFIX(ScoreService.GetKeyBestPointsRecord(level));
            return storage.ContainsKey(key);
        }

        /// <summary>
        /// Worlds numbered below 1 are unlocked without any stored flag; e.g. IsWorldUnlocked(0) is
        /// true, while IsWorldUnlocked(2) needs UnlockWorld(2) first.
        /// </summary>
        public bool IsWorldUnlocked(int i)
        {
            if (i < 1) return true;
            bool result =
                storage.ContainsKey(MODE_PREFIX("world_unlocked_" + i));
            return result;
        }

        public eGameMode GetGameMode()
        {
            // A missing key reads as 0, so the default is the eGameMode with value 0.
            return (eGameMode) GetStorageInt("gamemode");
        }

        public bool IsPuzzleCollected(string partId)
        {
            // Needs the key present and true; a stored false reads as not collected.
            return storage.ContainsKey("puzzle_" + partId) && (bool) storage["puzzle_" + partId];
        }

        public bool IsPuzzleCompleted(int puzzleNumber)
        {
            string key = "puzzle_completed_" + puzzleNumber;
            return storage.Contains(key) && (bool) storage[key];
        }

        public void SetPuzzleCompleted(int puzzleNumber)
        {
            string key = "puzzle_completed_" + puzzleNumber;
            storage[key] = true;
        }

        public void SetGameMode(eGameMode mode)
        {
            storage["gamemode"] = (int) mode;
        }

        /// <summary>
        /// Unlike the other setters this persists at once, saving every profile through the manager
        /// singleton, which is created if needed.
        /// </summary>
        public void UnlockWorld(int i)
        {
            storage[MODE_PREFIX("world_unlocked_" + i)] = true;
            UserProfileManager.GetInstance().Save();
        }

        public string GetDirectory()
        {
            // Save directory, then GetHash of the name and a trailing slash: the same folder Save
            // writes profile.dat into.
            return UserProfileManager.GetSaveDirectory() + UserProfileManager.GetHash(name) + "/";
        }

        public float GetStorageFloat(string key)
        {
            if (storage.ContainsKey(key))
                return (float) storage[key];
            return 0;
        }

        public int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
                return (int) storage[key];
            return 0;
        }

        public bool GetStorageBool(string key)
        {
            if (storage.ContainsKey(key))
                return (bool) storage[key];
            return false;
        }

        public int GetCounter(string ev)
        {
            int cnt = 0;
            if (storage.ContainsKey(ev)) cnt = (int) storage[ev];
            return cnt;
        }

        /// <summary>
        /// A missing counter starts at 0; e.g. IncreaseCounter("x", 3) twice leaves 6, and a
        /// negative count lowers it.
        /// </summary>
        public void IncreaseCounter(string ev, int count)
        {
            int cnt = 0;
            if (storage.ContainsKey(ev)) cnt = (int) storage[ev];

            storage[ev] = cnt + count;
        }

        public string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
                return (string) storage[key];
            return string.Empty;
        }

        public T GetStorageObject<T>(string key)
        {
            if (storage.ContainsKey(key))
                return (T) storage[key];
            // A missing key gives default(T): 0, false or null.
            return default(T);
        }

        internal void SetSpellUsed(eSpellType spellType)
        {
            // The key is the spell's enum name without a prefix, which IsAllSpellsUsed reads back.
            storage[spellType.ToString()] = true;
        }

        internal bool IsAllSpellsUsed()
        {
            // True only when all six listed spell types have been flagged; other eSpellType values
            // are not checked.
            if (GetStorageBool(eSpellType.BAG_BONUS.ToString()) &&
                GetStorageBool(eSpellType.BONUS_WORKER.ToString()) &&
                GetStorageBool(eSpellType.FAST_RESOURCES_OUTPUT.ToString()) &&
                GetStorageBool(eSpellType.FREEZE_TIME.ToString()) &&
                GetStorageBool(eSpellType.INSTANT_RESTORE.ToString()) &&
                GetStorageBool(eSpellType.RUN_FAST.ToString()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The constructor overwrites the static instance, so building one directly replaces the object
    /// GetInstance returns.
    /// </summary>
    public class UserProfileManager
    {
        public static UserProfileManager instance;
        /// <summary>
        /// Index order matches the names in profiles.dat, which is how Save and the constructor
        /// pair names with profile files.
        /// </summary>
        public UserProfile[] profiles = new UserProfile[0];

        public UserProfileManager()
        {
            // Set before loading, since GetInstance only calls the constructor and then returns
            // this field.
            instance = this;

            if (File.Exists(GetSaveDirectory() + "profiles.dat"))
            {
                // A names file that fails CheckDeserialize is skipped, leaving profiles empty.
                if (BinarySerializer.CheckDeserialize(GetSaveDirectory() + "profiles.dat"))
                {
                    string[] pnames = BinarySerializer.Deserialize(GetSaveDirectory() + "profiles.dat") as string[];

                    if (pnames != null)
                    {
                        profiles = new UserProfile[pnames.Length];

                        for (int i = 0; i < pnames.Length; i++)
                        {
                            // GetSaveDirectory already ends with '/', so concatenation gives <save
                            // dir>/<hash>/profile.dat.
                            string profilePath = GetSaveDirectory() + System.IO.Path.Combine(GetHash(pnames[i]), "profile.dat");

                            if (BinarySerializer.CheckDeserialize(profilePath))
                            {
                                profiles[i] = (BinarySerializer.Deserialize(profilePath) as UserProfile);
                            }
                            else
                            {
                                // An unreadable profile file still keeps its slot as a fresh empty
                                // profile, so the array length matches the names list.
                                profiles[i] = new UserProfile(pnames[i]);
                            }
                        }
                    }
                    else
                    {
                        // When the names file holds something other than a string array, the whole
                        // save directory is deleted, settings.dat included.
                        Clear();
                    }
                }
            }

            if (File.Exists(GetSaveDirectory() + "settings.dat"))
            {
                if (BinarySerializer.CheckDeserialize(GetSaveDirectory() + "settings.dat"))
                {
                    storage = BinarySerializer.Deserialize(GetSaveDirectory() + "settings.dat") as Hashtable;
                }
                else
                {
                    // An unreadable settings file becomes an empty table in memory and is
                    // overwritten on the next Save.
                    storage = new Hashtable();
                }
            }
        }

        /// <summary>
        /// Creates the folder on first use, so callers can write into the returned path at once;
        /// the path ends with '/'.
        /// </summary>
        public static string GetSaveDirectory()
        {
            string myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            myDocuments = System.IO.Path.Combine(myDocuments, "ZentevelStudio/KidsOfHellas_SE/");

            if (!Directory.Exists(myDocuments))
                Directory.CreateDirectory(myDocuments);

            return myDocuments;
        }

        public int GetCurrentProfileIndex()
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                if (profiles[i].selected) return i;
            }
            // Returns 0 both when nothing is selected and when the list is empty.
            return 0;
        }

        public void RemoveProfile(int idx)
        {
            // The file goes first because the non-recursive Directory.Delete requires the folder
            // to be empty; Save then rewrites profiles.dat without this name.
            File.Delete(GetSaveDirectory() + System.IO.Path.Combine(GetHash(profiles[idx].name), "profile.dat"));
            Directory.Delete(System.IO.Path.Combine(GetSaveDirectory(), GetHash(profiles[idx].name)));
            List<UserProfile> prs = new List<UserProfile>(profiles);
            prs.RemoveAt(idx);
            profiles = prs.ToArray();
            Save();
        }

        public void CreateProfile(string name)
        {
            UserProfile _profile = new UserProfile(name);
            // Creates the hash folder that Save writes this profile's profile.dat into.
            Directory.CreateDirectory(_profile.GetDirectory());
            // The new profile goes at the end and is not selected.
            Array.Resize(ref profiles, profiles.Length + 1);
            profiles[profiles.Length - 1] = _profile;

            Save();
        }

        public void Save()
        {
            // Rewrites everything each time, first the names list, then each profile, then
            // settings, so the array order becomes the load order.
            string[] pnames = new string[profiles.Length];
            for (int i = 0; i < pnames.Length; i++)
            {
                pnames[i] = profiles[i].name;
            }
            BinarySerializer.Serialize(GetSaveDirectory() + "profiles.dat", pnames);

            for (int i = 0; i < profiles.Length; i++)
            {
                BinarySerializer.Serialize(GetSaveDirectory() + System.IO.Path.Combine(GetHash(profiles[i].name), "profile.dat"),
                    profiles[i]);
            }
            BinarySerializer.Serialize(GetSaveDirectory() + "settings.dat", storage);
        }

        public UserProfile GetCurrentProfile(bool forceCreate = true)
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                if (profiles[i].selected)
                    return profiles[i];
            }
            // With nothing selected the first profile is used; with no profiles and forceCreate
            // true, a profile named "test" is created and saved, otherwise null is returned.
            if (profiles.Length > 0)
                return profiles[0];
            else
            {
                if (forceCreate)
                {
                    CreateProfile("test");
                    return profiles[0];
                }
            }

            return null;
        }

        public static string GetHash(string profileName)
        {
            int hash = profileName.GetHashCode();
            // Folder name from the string's hash code made non-negative; e.g. a hash of -123 gives
            // "123".
            return hash < 0 ? (-hash).ToString() : hash.ToString();
        }

        public void Reload()
        {
            // Reads without CheckDeserialize or fallbacks and leaves settings untouched; without
            // profiles.dat the current list stays as it is.
            if (File.Exists(GetSaveDirectory() + "profiles.dat"))
            {
                string[] pnames =
                    BinarySerializer.Deserialize(GetSaveDirectory() + "profiles.dat") as string[];
                profiles = new UserProfile[pnames.Length];

                for (int i = 0; i < pnames.Length; i++)
                {
                    profiles[i] =
                        BinarySerializer.Deserialize(GetSaveDirectory() + System.IO.Path.Combine(GetHash(pnames[i]), "profile.dat")) as
                            UserProfile;
                }
            }
        }

        public UserProfile GetProfile(string name)
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                // Case-insensitive match by lowercasing both names; returns the first match.
                if (profiles[i].name.ToLower() == name.ToLower())
                return profiles[i];
            }

            return null;
        }

        public void SelectProfile(UserProfile profile)
        {
            for (int i = 0; i < profiles.Length; i++)
            {
                // Compares by reference, so a profile not in the array leaves every profile
                // deselected; the change stays in memory until Save.
                if (profiles[i] == profile)
                {
                    profile.selected = true;
                }
                else profiles[i].selected = false;
            }
        }

        public void Clear()
        {
            // Deletes the whole save folder recursively, settings.dat included, but keeps the
            // static storage table in memory.
            Directory.Delete(GetSaveDirectory(), true);
            profiles = new UserProfile[0];
        }


        public static UserProfileManager GetInstance()
        {
            if (instance == null)
                new UserProfileManager();
            return instance;
        }

        /// <summary>
        /// App-wide settings shared by all profiles; readable before any instance exists, but
        /// loaded from settings.dat only by the constructor and written by Save.
        /// </summary>
        public static Hashtable storage = new Hashtable();

        public static float GetStorageFloat(string key)
        {
            if (storage.ContainsKey(key))
                return (float) storage[key];
            return 0;
        }

        public static int GetStorageInt(string key)
        {
            if (storage.ContainsKey(key))
                return (int) storage[key];
            return 0;
        }

        public static bool GetStorageBool(string key)
        {
            if (storage.ContainsKey(key))
                return (bool) storage[key];
            return false;
        }

        public static string GetStorageString(string key)
        {
            if (storage.ContainsKey(key))
                return (string) storage[key];
            return string.Empty;
        }

    }

    /// <summary>
    /// Copies the image to a randomly named temp .jpg, writes the style into the current user's
    /// Control Panel\Desktop registry key, then applies the copy as wallpaper.
    /// </summary>
    public class WallpapersWin32
    {
        public enum Style : int
        {
            Tiled,
            Centered,
            Stretched
        }


        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
        public static extern int SystemParametersInfo(uint action, uint uParam, string vParam, uint winIni);

        public static readonly uint SPI_SETDESKWALLPAPER = 0x14;
        public static readonly uint SPIF_UPDATEINIFILE = 0x01;
        public static readonly uint SPIF_SENDWININICHANGE = 0x02;

        public static bool Set(string filePath, Style style)
        {
            bool bResult = false;

            try
            {
                string temp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".jpg");
                // Windows is pointed at the copy, so the source file can later change or be
                // removed.
                File.Copy(filePath, temp);

                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);

                // Stretched writes WallpaperStyle 2 with tiling off, Centered 1 with tiling off,
                // and Tiled or any other value 1 with tiling on.
                switch (style)
                {
                    case Style.Stretched:
                        key.SetValue(@"WallpaperStyle", 2.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;
                    case Style.Centered:
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 0.ToString());
                        break;
                    case Style.Tiled:
                    default:
                        key.SetValue(@"WallpaperStyle", 1.ToString());
                        key.SetValue(@"TileWallpaper", 1.ToString());
                        break;
                }
                key.Close();
                // The flags write the change to the user profile and broadcast it; the result is
                // true only when the call returns nonzero.
                bResult = SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, temp, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE) != 0;
            }
            catch (Exception ex)
            {
            // Any exception, such as a missing file or a registry failure, is logged, and the
            // method returns false.
            UnityEngine.Debug.Log(ex);
            }

            return bResult;
        }
    }
}
