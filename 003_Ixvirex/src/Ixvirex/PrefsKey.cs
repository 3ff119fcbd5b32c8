/*
 * Holds the key strings for stored preferences, grouped as player settings, graphics, progress,
 * tutorial guides and debug battle options, plus a helper that scopes a key to the current
 * account.
 */
using UnityEngine;

namespace Ixvirex
{
	public class PrefsKey
	{
		/// <summary>
		/// Player setting keys; changing a string here orphans any value already saved under the
		/// old key.
		/// </summary>
		public const string NORMAL_SENSITIVITY	= "NormalSensitivity";
		public const string SNIPER_SENSITIVITY	= "SniperSensitivity";
		public const string MUSIC				= "Music";
		public const string SOUND				= "Sound";
		public const string AIM					= "Aim";
		public const string FPS					= "FPS";
		public const string GAME_CHAT 			= "GameChat";
		public const string PRELOAD 			= "Preload";
		public const string LOCATION 			= "Location";
		public const string RECORD_AUDIO 		= "RecordAudio";
		
		// setting - graphic
		public const string PERFORMANCE_OPTION		= "PerformanceOption";
		public const string RESOLUTION_SCALE_RATE	= "ResolutionScaleRate";
		public const string TEXTURES_QUALITY		= "TexturesQuality";
		
		public const string LATEST_USED_ROLE				= "LatestUsedRole";
		public const string PRELOAD_SETTING_FIRST_ACTIVATION = "PreloadSettingFirstActivation";
		public const string PLAYERPREFS_VERSION 			= "CurrentPlayerPrefsVersion";
		public const string PLAYERPREF_TUTORIAL_STEP 		= "playerpref_tutorial_step";
		public const string PLAYERPREF_TEMP_STEP_FOR_SERVER 		= "playerpref_temp_step_for_server";
		public const string TUTORIAL_FIRST_PVP_WON			= "tutorial_first_pvp_won";

		public const string LOCALIZATION = "localization";

		public const string BEGINNER_GUIDE_MEMBERS = "BeginnerGuide_members";
		public const string BEGINNER_GUIDE_COMMUNITY = "BeginnerGuide_community";
		public const string BEGINNER_GUIDE_MISSION = "BeginnerGuide_mission";
		public const string BEGINNER_GUIDE_STORE = "BeginnerGuide_store";

		/// <summary>
		/// Keys prefixed debug_ for a custom battle setup; the trailing notes name the type each
		/// stored value takes.
		/// </summary>
		public const string CUSTOM_ENABLE		= "debug_custom_enable";
		public const string CUSTOM_BATTLE_MODE	= "debug_custom_mode";//EnumGameMode
		public const string CUSTOM_BATTLE_MAP	= "debug_custom_map";//rgtype
		public const string CUSTOM_BATTLE_TEAM	= "debug_custom_team";
		public const string CUSTOM_BATTLE_REGION	= "debug_custom_region";

		public const string SKIP_PRE_LOADING_ON_START= "skip_preloading_on_start";

		public const string SHOW_KEY_ON_EMPTY_LOCALIZATION = "show_key_on_empty_localization";

		/// <summary>
		/// Prefixes the key with the current account and an underscore, so each account keeps its
		/// own value: account "abc" with MUSIC gives "abc_Music". Needs ClientData.Instance to be
		/// set.
		/// </summary>
		public static string GetKeyWithAccount(string _key)
		{
			return string.Format("{0}_{1}", global::ClientData.Instance.Account, _key);
		}
	}
}
