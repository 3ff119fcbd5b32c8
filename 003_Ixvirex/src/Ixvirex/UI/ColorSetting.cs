/*
 * Holds shared static colors for UI backgrounds and fonts. The fields are mutable, so a change
 * made anywhere affects every later reader, and MyFont starts with the same value as MyTeamBG.
 */
namespace Ixvirex.UI
{
    class ColorSetting
    {
        public static UnityEngine.Color MyBG = UnityEngine.Color.white;
        public static UnityEngine.Color MyTeamBG = new UnityEngine.Color(0, 70 / 255f, 120 / 255f);
        public static UnityEngine.Color FoeTeamBG = new UnityEngine.Color(160 / 255f, 0, 0);

        public static UnityEngine.Color MyFont = new UnityEngine.Color(0, 70 / 255f, 120 / 255f);
        public static UnityEngine.Color OtherFont = UnityEngine.Color.white;
    }
}
