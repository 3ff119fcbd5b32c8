/*
 * Wraps Unity PlayerPrefs for the client's settings. Each setting is either a typed property or a
 * StringPref/BoolPref holding its key and default. Every read goes straight to PlayerPrefs, so
 * nothing is cached and a write is visible at once. Booleans are stored as ints, 1 for true and 0
 * for false. Graphics defaults come from SystemSettings' recommendation for the device, and
 * beginner-guide flags use per-account keys.
 */
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// The player's local settings, kept in PlayerPrefs under the PrefsKey names. The defaults are
    /// the ones the settings page restores on reset.
    /// </summary>
    public static class PlayerPrefsManager
    {
        /// <summary>
        /// Binds one string key to its default. The default is returned while the key is unset, and
        /// assigning Value writes the key immediately.
        /// </summary>
        public class StringPref
        {
            private readonly string mKey;
            private readonly string mDefault;
            public StringPref(string _key, string _default) { mKey = _key; mDefault = _default; }
            public string Value
            {
                get { return PlayerPrefs.GetString(mKey, mDefault); }
                set { PlayerPrefs.SetString(mKey, value); }
            }
        }

        /// <summary>
        /// Works like StringPref for a boolean. It goes through GetBool and SetBool, so it shares
        /// the 1/0 int encoding.
        /// </summary>
        public class BoolPref
        {
            private readonly string mKey;
            private readonly bool mDefault;
            public BoolPref(string _key, bool _default) { mKey = _key; mDefault = _default; }
            public bool Value
            {
                get { return GetBool(mKey, mDefault); }
                set { SetBool(mKey, value); }
            }
        }

        /// <summary>
        /// The default language is stored as the enum's name, not its number.
        /// </summary>
        public static readonly StringPref Localization = new StringPref(PrefsKey.LOCALIZATION, LanguageType.zh_tw.ToString());
        public static readonly BoolPref SkipPreloadingOnStart = new BoolPref(PrefsKey.SKIP_PRE_LOADING_ON_START, false);
        public static readonly BoolPref ShowKeyOnEmptyLocalization = new BoolPref(PrefsKey.SHOW_KEY_ON_EMPTY_LOCALIZATION, false);

        // debug: custom battle
        public static readonly BoolPref CustomBattleEnable = new BoolPref(PrefsKey.CUSTOM_ENABLE, false);
        /// <summary>
        /// The mode is stored as GameMode.Assault's number written as text, unlike Localization,
        /// which stores a name.
        /// </summary>
        public static readonly StringPref CustomBattleMode = new StringPref(PrefsKey.CUSTOM_BATTLE_MODE, ((int)GameMode.Assault).ToString());
        public static readonly StringPref CustomBattleMap = new StringPref(PrefsKey.CUSTOM_BATTLE_MAP, string.Empty);
        public static readonly StringPref CustomBattleTeamNO = new StringPref(PrefsKey.CUSTOM_BATTLE_TEAM, "0");
        public static readonly StringPref CustomBattleRegion = new StringPref(PrefsKey.CUSTOM_BATTLE_REGION, string.Empty);

        public static bool MusicActivated { get { return GetBool(PrefsKey.MUSIC, true); } set { SetBool(PrefsKey.MUSIC, value); } }
        public static bool SFXActivated { get { return GetBool(PrefsKey.SOUND, true); } set { SetBool(PrefsKey.SOUND, value); } }
        public static bool VoiceChatActivated { get { return GetBool(PrefsKey.GAME_CHAT, true); } set { SetBool(PrefsKey.GAME_CHAT, value); } }
        public static bool AimAssistActivated { get { return GetBool(PrefsKey.AIM, true); } set { SetBool(PrefsKey.AIM, value); } }
        public static bool PreloadActivated { get { return GetBool(PrefsKey.PRELOAD, false); } set { SetBool(PrefsKey.PRELOAD, value); } }
        public static bool LocationActivated { get { return GetBool(PrefsKey.LOCATION, false); } set { SetBool(PrefsKey.LOCATION, value); } }
        public static bool RecordAudioActivated { get { return GetBool(PrefsKey.RECORD_AUDIO, false); } set { SetBool(PrefsKey.RECORD_AUDIO, value); } }
        public static bool PreloadSettingFirstActivation { get { return GetBool(PrefsKey.PRELOAD_SETTING_FIRST_ACTIVATION, false); } set { SetBool(PrefsKey.PRELOAD_SETTING_FIRST_ACTIVATION, value); } }

        public static float NormalSensitivity { get { return PlayerPrefs.GetFloat(PrefsKey.NORMAL_SENSITIVITY, 100f); } set { PlayerPrefs.SetFloat(PrefsKey.NORMAL_SENSITIVITY, value); } }
        public static float SniperSensitivity { get { return PlayerPrefs.GetFloat(PrefsKey.SNIPER_SENSITIVITY, 2f); } set { PlayerPrefs.SetFloat(PrefsKey.SNIPER_SENSITIVITY, value); } }

        public static string LatestUsedRole { get { return PlayerPrefs.GetString(PrefsKey.LATEST_USED_ROLE, string.Empty); } set { PlayerPrefs.SetString(PrefsKey.LATEST_USED_ROLE, value); } }

        // graphics: an unset value falls back to what this device is recommended
        public static int FPS { get { return PlayerPrefs.GetInt(PrefsKey.FPS, SystemSettings.GetRecommandFPS()); } set { PlayerPrefs.SetInt(PrefsKey.FPS, value); } }
        /// <summary>
        /// The recommendation is the default argument, so it is recomputed on every read while the
        /// key is unset. Once a value is saved, the recommendation is no longer used.
        /// </summary>
        public static float ResolutionScaleRate { get { return PlayerPrefs.GetFloat(PrefsKey.RESOLUTION_SCALE_RATE, SystemSettings.GetRecommandResolutionScaleRate()); } set { PlayerPrefs.SetFloat(PrefsKey.RESOLUTION_SCALE_RATE, value); } }
        public static int TexturesQuality { get { return PlayerPrefs.GetInt(PrefsKey.TEXTURES_QUALITY, SystemSettings.GetRecommandTextureQuality()); } set { PlayerPrefs.SetInt(PrefsKey.TEXTURES_QUALITY, value); } }
        public static SystemSettings.PerformanceType PerformanceOption
        {
            // The enum is stored as its int, so reordering PerformanceType would change the
            // meaning of saved values.
            get { return (SystemSettings.PerformanceType)PlayerPrefs.GetInt(PrefsKey.PERFORMANCE_OPTION, (int)SystemSettings.GetRecommandPerformanceType()); }
            set { PlayerPrefs.SetInt(PrefsKey.PERFORMANCE_OPTION, (int)value); }
        }

        /// <summary>True once this account has been shown the page's beginner guide.</summary>
        public static bool IsBeginnerGuideTrigger(LobbyPage _page)
        {
            // An unset key reads as false, so a new account sees every page's guide as not yet
            // shown.
            return GetBool(GetBeginnerGuideKey(_page), false);
        }

        public static void BeginnerGuideCompleted(LobbyPage _page)
        {
            SetBool(GetBeginnerGuideKey(_page), true);
        }

        private static string GetBeginnerGuideKey(LobbyPage _page)
        {
            // Four pages have fixed keys. Any other page builds its key from the enum name, so
            // LobbyPage.Warehouse gives BeginnerGuide_Warehouse. Every key then passes through
            // GetKeyWithAccount to tie it to the account.
            switch (_page)
            {
                case LobbyPage.Members: return PrefsKey.GetKeyWithAccount(PrefsKey.BEGINNER_GUIDE_MEMBERS);
                case LobbyPage.CommunityMain: return PrefsKey.GetKeyWithAccount(PrefsKey.BEGINNER_GUIDE_COMMUNITY);
                case LobbyPage.Mission: return PrefsKey.GetKeyWithAccount(PrefsKey.BEGINNER_GUIDE_MISSION);
                case LobbyPage.Store: return PrefsKey.GetKeyWithAccount(PrefsKey.BEGINNER_GUIDE_STORE);
                default: return PrefsKey.GetKeyWithAccount("BeginnerGuide_" + _page);
            }
        }

        private static bool GetBool(string _key, bool _default)
        {
            // Any stored nonzero int reads as true, not only 1.
            return PlayerPrefs.GetInt(_key, _default ? 1 : 0) != 0;
        }

        private static void SetBool(string _key, bool _value)
        {
            PlayerPrefs.SetInt(_key, _value ? 1 : 0);
        }
    }
}
