/*
 * Stores per-account positions of the in-game buttons in PlayerPrefs as 0–1 fractions of the
 * screen, with a built-in default for each button. GetRelativePoint loads the saved point and
 * falls back to the default from GetDefaultRelativePoint. SaveRelativePoint writes x and y under
 * the same keys that loading reads.
 */
using UnityEngine;

namespace Ixvirex.Game
{
    public class CustomizeGameUIModel
    {
        public enum ElementType
        {
            AttackButton,
            DodgeButton,
            SkillButton1,
            SkillButton2,
            SkillButton3,
            MedKitButton,
            ItemPackButton,
            VoiceButton,
            EmotionButton,
        }

        /// <summary>
        /// Defaults are fractions of the root width and height measured from the bottom-left, so an
        /// x near 0.95 sits at the right edge and 0.05 at the left.
        /// </summary>
        public static readonly Vector2 AttackButtonDefault = new Vector2(0.84f, 0.27f);
        public static readonly Vector2 DodgeButtonDefault = new Vector2(0.95f, 0.36f);
        public static readonly Vector2 SkillButtonDefault1 = new Vector2(0.72f, 0.33f);
        public static readonly Vector2 SkillButtonDefault2 = new Vector2(0.72f, 0.18f);
        public static readonly Vector2 SkillButtonDefault3 = new Vector2(0.78f, 0.08f);
        public static readonly Vector2 MedKitButtonDefault = new Vector2(0.95f, 0.77f);
        public static readonly Vector2 ItemPackButtonDefault = new Vector2(0.95f, 0.65f);
        public static readonly Vector2 VoiceButtonDefault = new Vector2(0.05f, 0.61f);
        public static readonly Vector2 EmotionButtonDefault = new Vector2(0.05f, 0.08f);

        public static Vector2 GetRelativePoint(ElementType _type)
        {
            return LoadRelativePoint(_type, GetDefaultRelativePoint(_type));
        }

        public static Vector2 GetDefaultRelativePoint(ElementType _type)
        {
            switch (_type)
            {
                case ElementType.AttackButton:
                    return AttackButtonDefault;
                case ElementType.DodgeButton:
                    return DodgeButtonDefault;
                case ElementType.SkillButton1:
                    return SkillButtonDefault1;
                case ElementType.SkillButton2:
                    return SkillButtonDefault2;
                case ElementType.SkillButton3:
                    return SkillButtonDefault3;
                case ElementType.MedKitButton:
                    return MedKitButtonDefault;
                case ElementType.ItemPackButton:
                    return ItemPackButtonDefault;
                case ElementType.VoiceButton:
                    return VoiceButtonDefault;
                case ElementType.EmotionButton:
                    return EmotionButtonDefault;
                default:
                    // Reached only for values outside the named members, such as a cast integer;
                    // the caller then places the element at the bottom-left corner.
                    DebugHelper.LogErrorFormat("不存在的類型:{0}", _type);
                    return Vector2.zero;
            }
        }

        public static void SaveRelativePoint(ElementType _type, Vector2 _position)
        {
            string playerAccount = ClientData.Instance.Account;
            string element = _type.ToString();
            // Keys combine the account with the enum member name, e.g. account "p1" and
            // AttackButton give "p1_Game_AttackButton_x". Each account therefore keeps its own
            // layout, and renaming an enum member leaves its saved values behind.
            string keyX = string.Format("{0}_Game_{1}_x", playerAccount, element);
            string keyY = string.Format("{0}_Game_{1}_y", playerAccount, element);
            PlayerPrefs.SetFloat(keyX, _position.x);
            PlayerPrefs.SetFloat(keyY, _position.y);
        }

        private static Vector2 LoadRelativePoint(ElementType _type, Vector2 _defaultPosition)
        {
            string playerAccount = ClientData.Instance.Account;
            string element = _type.ToString();
            string keyX = string.Format("{0}_Game_{1}_x", playerAccount, element);
            string keyY = string.Format("{0}_Game_{1}_y", playerAccount, element);
            // Each axis falls back separately, so a stored x with no stored y yields the saved x
            // and the default y.
            float x = PlayerPrefs.GetFloat(keyX, _defaultPosition.x);
            float y = PlayerPrefs.GetFloat(keyY, _defaultPosition.y);
            return new Vector2(x, y);
        }
    }
}
