/*
 * Places the in-game control buttons from saved screen fractions and converts a button's position
 * back into such a fraction. On Start it caches half the root rect's size. For each button it then
 * reads a 0–1 point from CustomizeGameUIModel, scales it by the root size and shifts it to be
 * relative to the root's center. It then moves that point through world space into the button
 * parent's local space. GetCurrentRelativePoint runs the reverse and yields a point in the same
 * 0–1 form that the model saves and loads.
 */
using UnityEngine;

namespace Ixvirex.Game
{
    public class CustomizeGameUI : MonoBehaviour
    {
        [SerializeField] private RectTransform m_RootRectTrans;
        [SerializeField] private RectTransform[] m_SkillButtons = new RectTransform[0];
        [SerializeField] private RectTransform m_AttackButton;
        [SerializeField] private RectTransform m_DodgeButton;
        [SerializeField] private RectTransform m_VoiceButton;
        [SerializeField] private RectTransform m_EmotionButton;
        [SerializeField] private RectTransform m_MedKitButton;
        [SerializeField] private RectTransform m_ItemButton;

        private float mHalfOfWidth;
        private float mHalfOfHeight;
        private readonly Vector2 mCenterPoint = new Vector2(0.5f, 0.5f);

        private void Start()
        {
            // Half-sizes are cached once here and used by both SetPosition and
            // GetCurrentRelativePoint, so a root resized after Start keeps the old values.
            this.mHalfOfWidth = this.m_RootRectTrans.rect.width * 0.5f;
            this.mHalfOfHeight = this.m_RootRectTrans.rect.height * 0.5f;

            this.LoadData();
        }

        private void LoadData()
        {
            this.SetPosition(CustomizeGameUIModel.ElementType.AttackButton, this.m_AttackButton);
            this.SetPosition(CustomizeGameUIModel.ElementType.DodgeButton, this.m_DodgeButton);
            // m_SkillButtons needs at least three entries; its default empty array throws
            // IndexOutOfRangeException here.
            this.SetPosition(CustomizeGameUIModel.ElementType.SkillButton1, this.m_SkillButtons[0]);
            this.SetPosition(CustomizeGameUIModel.ElementType.SkillButton2, this.m_SkillButtons[1]);
            this.SetPosition(CustomizeGameUIModel.ElementType.SkillButton3, this.m_SkillButtons[2]);
            this.SetPosition(CustomizeGameUIModel.ElementType.MedKitButton, this.m_MedKitButton);
            this.SetPosition(CustomizeGameUIModel.ElementType.ItemPackButton, this.m_ItemButton);
            this.SetPosition(CustomizeGameUIModel.ElementType.VoiceButton, this.m_VoiceButton);
            this.SetPosition(CustomizeGameUIModel.ElementType.EmotionButton, this.m_EmotionButton);
        }

        public Vector2 GetCurrentRelativePoint(CustomizeGameUIModel.ElementType _type, RectTransform _viewArea, RectTransform _target)
        {
            // Example: root 1920x1080 and anchoredPosition (652.8, -248.4); adding the halves
            // (960, 540) gives (1612.8, 291.6), and dividing by a 1920x1080 view area and rounding
            // to two decimals gives (0.84, 0.27).
            Vector2 point = _target.anchoredPosition;
            point.x += this.mHalfOfWidth;
            point.y += this.mHalfOfHeight;

            float x = (float)System.Math.Round(point.x / _viewArea.GetWidth(), 2);
            float y = (float)System.Math.Round(point.y / _viewArea.GetHeight(), 2);
            Vector2 result = new Vector2(x, y);
            return result;
        }

        private void SetPosition(CustomizeGameUIModel.ElementType _type, RectTransform _target)
        {
            Vector2 relativePoint = CustomizeGameUIModel.GetRelativePoint(_type);
            Vector2 screenPosition = this.RelativePointToScreenPoint(relativePoint);

            //螢幕左下角為(0,0) 中心點為(0.5*scrrenWidth, 0.5*screenHeight)
            Vector2 posiotn = screenPosition;
            posiotn.x -= this.mHalfOfWidth;
            posiotn.y -= this.mHalfOfHeight;

            // Centering both anchors makes anchoredPosition an offset from the parent's center,
            // which matches the center-relative offset computed above.
            _target.anchorMin = this.mCenterPoint;
            _target.anchorMax = this.mCenterPoint;
            Vector3 newPosition = m_RootRectTrans.TransformPoint(posiotn);
            Vector2 localPoint = (Vector2)_target.parent.InverseTransformPoint(newPosition);
            _target.anchoredPosition3D = localPoint;
        }

        private Vector2 RelativePointToScreenPoint(Vector2 _relativePoint)
        {
            float x = this.m_RootRectTrans.rect.width * _relativePoint.x;
            float y = this.m_RootRectTrans.rect.height * _relativePoint.y;
            return new Vector2(x, y);
        }
    }
}
