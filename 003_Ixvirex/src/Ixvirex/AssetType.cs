/*
 * Holds string constants that name asset categories as relative paths. Music, sound and effect
 * entries are folder/name pairs, while bufficon and objects are single segments. The class has no
 * members other than these constants.
 */
using UnityEngine;

namespace Ixvirex
{
   /// <summary>
   /// 资产类型
   /// </summary>
   public class AssetType
   {
		public const string LobbyMusic = "music/lobby_music";

		public const string GameMusic = "music/game_music";

      public const string GameSound = "sound/game_sound";

      public const string SkillSound = "sound/skill_sound";
		
	  public const string GunSound = "sound/gun_sound";
		
	  public const string UISound = "sound/ui_sound";

      public const string GunEffect = "effect/gun_effect";

      public const string SkillEffect = "effect/skill_effect";

      public const string BuffEffect = "effect/buff_effect";

      public const string HitEffect = "effect/hit_effect";

      public const string OtherEffect = "effect/other_effect";

      public const string BuffIcon = "bufficon";

      public const string Objects = "objects";
   }
}
