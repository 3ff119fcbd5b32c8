/*
 * Shows a weapon's stats in rows and compares each one with the currently equipped gun through
 * coloured diff text and arrow icons. UpdateData fills every row. SetDiffResult picks the colour,
 * sprite, height and rotation from which value is larger and from whether lower is better. A
 * single 0-to-1 tween swaps this panel with the extra info panel passed to Init. The button flips
 * the tween's direction, and the play and end callbacks enable the panel coming in and disable the
 * one left hidden.
 */
namespace Ixvirex.UI.Lobby.Parameter
{
    using System;
    using System.Globalization;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using DG.Tweening;
    using UnityEngine.EventSystems;

    public class WeaponParamInfo : MonoBehaviour
    {
        /// <summary>
        /// The widgets of one stat row; a row may leave any of them unassigned.
        /// </summary>
        [Serializable]
        public class Parameter
        {
            public Text Title;
            public Text Value;
            public Text MaxValue;
            public Text Diff;
            public Image DiffIcon;

            /// <summary>
            /// Each widget is null-checked, so rows without a max or diff field can still be
            /// cleared. The icon is hidden by disabling it, not by clearing its sprite.
            /// </summary>
            public void Clear()
            {
                if(this.Title != null)
                {
                    this.Title.text = string.Empty;
                }
                if(this.Value != null)
                {
                    this.Value.text = string.Empty;
                }
                if(this.MaxValue != null)
                {
                    this.MaxValue.text = string.Empty;
                }
                if(this.Diff != null)
                {
                    this.Diff.text = string.Empty;
                }
                if(this.DiffIcon != null)
                {
                    this.DiffIcon.enabled = false;
                }
            }

            /// <summary>
            /// Clears only the comparison part, leaving the title, value and max text in place.
            /// </summary>
            public void HideDiff()
            {
                if(this.Diff != null)
                {
                    this.Diff.text = string.Empty;
                }
                if (this.DiffIcon != null)
                {
                    this.DiffIcon.enabled = false;
                }
            }
        }


        [SerializeField]
        Button m_ShowAttributeButton;

        public RectTransform Transform;
        public Canvas Canvas;
        public CanvasGroup CanvasGroup;

        public Parameter Attribute;

        public Parameter AttributeDamage;

        public Parameter WeaponDamage;

        public Parameter Critical;

        public Parameter Precise;

        public Parameter Rate;

        public Parameter Steability;

        public Parameter Reload;
        
        public Parameter Penetrate;

        public Parameter Preheat;

        public Parameter Clip;

        /// <summary>
        /// The panel swapped with this one. The tween callback reads it on every update, so Init
        /// must run before the first toggle.
        /// </summary>
        ExtraInfoBase mExtraInfo;
        /// <summary>
        /// Built in Init and used for every "P" format in UpdateData.
        /// </summary>
        NumberFormatInfo PERCENTAGE_FORMAT_INFO;
        /// <summary>
        /// One tween serves both panels: 0 means the extra info panel is shown and 1 means this
        /// panel is shown.
        /// </summary>
        Tween mParameterShowTween;
        Sprite mArrowSprite;
        Sprite mEqualSprite;

        /// <summary>
        /// Used in SetDiffResult for better, worse and equal comparisons.
        /// </summary>
        readonly Color POSITIVE_COLOR = new Color(100f / 255f, 255f / 255f, 0 / 255f);
        readonly Color NEGATIVE_COLOR = new Color(255f / 255f, 0f / 255f, 0f / 255f);
        readonly Color EQUAL_COLOR = Color.white;

        /// <summary>
        /// Reads this panel's canvas, which the tween callbacks switch on and off.
        /// </summary>
        public bool IsVisible { get { return this.Canvas.enabled; } }
        /// <summary>
        /// Flips on every toggle, including toggles made through Hide.
        /// </summary>
        public bool IsOpen { get; private set; }

        void Awake()
        {
            this.Localize();
            this.SetupTween();
            // Clicking the button toggles the panel; listeners added through AddShowBtnEvent run
            // as well.
            m_ShowAttributeButton.onClick.AddListener(ParametersButton_OnClick);
        }

        void Start()
        {
            // The sprites are fetched in Start, after Awake, and SetDiffResult assigns whatever
            // these fields hold when it runs.
            mArrowSprite = SpriteSheet.GetSprite("pic_arrow_weapon");
            mEqualSprite = SpriteSheet.GetSprite("empty");
        }

        void OnDestroy()
        {
            m_ShowAttributeButton.onClick.RemoveAllListeners();

            // Auto-kill is off for this tween, so it stays alive until killed here.
            mParameterShowTween.Kill();
            mParameterShowTween = null;
        }

        public void AddShowBtnEvent(UnityAction _event)
        {
            m_ShowAttributeButton.onClick.AddListener(_event);
        }



        public void Init(ExtraInfoBase _extra)
        {
            mExtraInfo = _extra;
            this.PERCENTAGE_FORMAT_INFO = new NumberFormatInfo();
            // Pattern 1 writes the percent sign right after the number with no space: 0.1234
            // formatted with "P2" gives "12.34%".
            this.PERCENTAGE_FORMAT_INFO.PercentPositivePattern = 1;
            // Resets the panel's own anchored position.
            this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        private void Localize()
        {
            // The Rate and Reload titles set here are overwritten per weapon type in UpdateData.
            this.Attribute.Title.text = Localization.Get("調整武器/介面訊息10");
            this.AttributeDamage.Title.text = Localization.Get("調整武器/介面訊息15");
            this.WeaponDamage.Title.text = Localization.Get("調整武器/介面訊息31");
            this.Critical.Title.text = Localization.Get("調整武器/介面訊息11");
            this.Penetrate.Title.text = Localization.Get("調整武器/介面訊息16");
            this.Rate.Title.text = Localization.Get("調整武器/介面訊息12");
            this.Preheat.Title.text = Localization.Get("調整武器/介面訊息17");
            this.Steability.Title.text = Localization.Get("調整武器/介面訊息13");
            this.Precise.Title.text = Localization.Get("調整武器/介面訊息18");
            this.Reload.Title.text = Localization.Get("調整武器/介面訊息34");
            this.Clip.Title.text = Localization.Get("調整武器/介面訊息19");
        }

        public void Show()
        {
            // If this panel's canvas is on, Hide turns the tween back toward the extra info panel.
            if (this.IsVisible)
            {
                this.Hide();
            }

            if(mExtraInfo != null)
            {
                // The extra info panel is made visible at once, without waiting for the tween.
                mExtraInfo.Canvas.enabled = true;
                mExtraInfo.CanvasGroup.alpha = 1;
            }
        }

        public void Hide()
        {
            // Toggles only while the tween is headed forward, toward this panel. SetupTween starts
            // it backwards, so Hide before the first click does nothing.
            if(mParameterShowTween != null && !mParameterShowTween.isBackwards )
            {
                ParametersButton_OnClick();
            }
        }

        public void UpdateData(WeaponItem item, WeaponItem nowGun)
        {
            // With no item, every row is blanked and no comparison is made.
            if (item == null)
            {
                this.SetEmptyInfo();
                return;
            }

            var showDiff = false;
            // With no current gun, the item is compared with itself, so every diff is 0. The diffs
            // are hidden at the end.
            if (nowGun == null)
            {
                showDiff = true;
                nowGun = item;
            }

            // These two titles depend on the weapon type, so they are reset for each item.
            Rate.Title.text = WeaponItem.GetWeaponParameterText(item.WeaponType, "射速");
            Reload.Title.text = WeaponItem.GetWeaponParameterText(item.WeaponType, "裝填時間");

            var value = 0f;
            var diff = 0f;
            var maxValue = 0f;

            // 武器屬性
            Attribute.Value.text = Localization.Get(string.Format("屬性type/{0}", item.Detail.武器屬性));
            // The attribute row shows the current gun's attribute in parentheses, always in the
            // positive colour. SetDiffResult is not called, so its icon is left as it was.
            Attribute.Diff.text = string.Format("({0})", Localization.Get(string.Format("屬性type/{0}", nowGun.Detail.武器屬性)));
            this.Attribute.Diff.color = POSITIVE_COLOR;

            // 武器傷害
            // 顯示值
            value = item.Detail.攻擊力 + item.Value.damage;
            // Value is the item's base stat plus its bonus; diff is the same sum for the current
            // gun. Example: 50 + 5 = 55 against 48 shows "7.0", and SetDiffResult colours it
            // positive.
            diff = nowGun.Detail.攻擊力 + nowGun.Value.damage;
            maxValue = item.Detail.攻擊力上限;

            this.WeaponDamage.Value.text = value.ToString("F1");
            // Green marks any nonzero bonus, whether positive or negative.
            this.WeaponDamage.Value.color = item.Value.damage != 0 ? Color.green : Color.white;
            this.WeaponDamage.Diff.text = (value - diff).ToString("F1");
            this.WeaponDamage.MaxValue.text = string.Format("{0}％)", maxValue.ToString("F1"));
            this.SetDiffResult(value, diff, this.WeaponDamage.Diff, this.WeaponDamage.DiffIcon, false);
            //----------------------------------------------------------------------------------------


            // 爆擊率
            // 顯示
            value = item.Detail.爆擊 + item.Value.critical;
            // Critical is held as a fraction, and "P2" multiplies by 100, so 0.05 shows "5.00%".
            // The cap is multiplied by 100 so it shows on the same scale.
            diff = nowGun.Detail.爆擊 + nowGun.Value.critical;
            maxValue = item.Detail.爆擊上限 * 100f;

            this.Critical.Value.text = value.ToString("P2", this.PERCENTAGE_FORMAT_INFO);
            this.Critical.Value.color = item.Value.critical != 0 ? Color.green : Color.white;
            this.Critical.Diff.text = (value - diff).ToString("P2", this.PERCENTAGE_FORMAT_INFO);
            this.Critical.MaxValue.text = string.Format("{0}％)", maxValue.ToString("F2"));
            this.SetDiffResult(value, diff, this.Critical.Diff, this.Critical.DiffIcon, false);
            //----------------------------------------------------------------------------------------


            // 精準度
            value = item.Detail.精準度;
            // Precision has no bonus and no green marking. The max field shows the item's own
            // value times 100, so 0.85 shows "85.0".
            diff = nowGun.Detail.精準度;
            maxValue = value * 100;

            this.Precise.Value.text = value.ToString("P1", this.PERCENTAGE_FORMAT_INFO);
            this.Precise.Diff.text = (value - diff).ToString("P1", this.PERCENTAGE_FORMAT_INFO);
            this.Precise.MaxValue.text = string.Format("{0}％)", maxValue.ToString("F1"));
            this.SetDiffResult(value, diff, this.Precise.Diff, this.Precise.DiffIcon, false);
            //----------------------------------------------------------------------------------------

            // 射速
            value = item.Detail.射速 + item.Value.rate;
            // Rate combines base and bonus like damage, but its cap is formatted with two
            // decimals.
            diff = nowGun.Detail.射速 + nowGun.Value.rate;
            maxValue = item.Detail.射速上限;

            this.Rate.Value.text = value.ToString("F1");
            this.Rate.Value.color = item.Value.rate != 0? Color.green : Color.white;
            this.Rate.Diff.text = (value - diff).ToString("F1");
            this.Rate.MaxValue.text = string.Format("{0})", maxValue.ToString("F2"));
            // inverse is true, so a rate below the current gun's is coloured positive.
            this.SetDiffResult(value, diff, this.Rate.Diff, this.Rate.DiffIcon, true);


            // 穩定性
            value = item.Detail.穩定性;
            // Has no bonus part; the max field repeats the value itself.
            diff = nowGun.Detail.穩定性;
            maxValue = value;

            this.Steability.Value.text = value.ToString("F1");
            this.Steability.Diff.text = (value - diff).ToString("F1");
            this.Steability.MaxValue.text =string.Format("{0})", string.Format("{0}", maxValue.ToString("F1")));
            // Compared with inverse true, like Rate.
            this.SetDiffResult(value, diff, this.Steability.Diff, this.Steability.DiffIcon, true);


            // 裝填
            value = item.Detail.裝填速度 + item.Value.reload;
            diff = nowGun.Detail.裝填速度 + nowGun.Value.reload;
            // Reload combines base and bonus; inverse below marks a lower value as better.
            maxValue = item.Detail.裝填速度上限;

            this.Reload.Value.text = value.ToString("F1");
            this.Reload.Value.color = item.Value.reload != 0 ? Color.green : Color.white;
            this.Reload.Diff.text = (value - diff).ToString("F1");
            // The cap uses default float formatting, not fixed decimals.
            this.Reload.MaxValue.text = string.Format("{0})", (maxValue.ToString()));
            this.SetDiffResult(value, diff, this.Reload.Diff, this.Reload.DiffIcon, true);


            //  穿透力
            value = item.Detail.穿透力 + item.Value.penetrate;
            // Penetration is compared with inverse false, so higher is better.
            diff = nowGun.Detail.穿透力 + nowGun.Value.penetrate;
            maxValue = item.Detail.穿透力上限;

            this.Penetrate.Value.text = value.ToString("F1");
            this.Penetrate.Value.color = item.Value.penetrate != 0? Color.green : Color.white;
            this.Penetrate.Diff.text = (value - diff).ToString("F1");
            this.Penetrate.MaxValue.text = string.Format("{0})", (maxValue.ToString()));
            this.SetDiffResult(value, diff, this.Penetrate.Diff, this.Penetrate.DiffIcon, false);


            //  預熱
            value = item.Detail.預熱時間 + item.Value.preheat;
            // Preheat uses default float formatting for the value, diff and cap, and inverse true.
            diff = nowGun.Detail.預熱時間 + nowGun.Value.preheat;
            maxValue = item.Detail.預熱時間上限;

            this.Preheat.Value.text = value.ToString();
            this.Preheat.Value.color = item.Value.preheat != 0? Color.green : Color.white;
            this.Preheat.Diff.text = (value - diff).ToString();
            this.Preheat.MaxValue.text = string.Format("{0})", (maxValue.ToString()));
            this.SetDiffResult(value, diff, this.Preheat.Diff, this.Preheat.DiffIcon, true);       


            //  彈匣
            value = item.Detail.彈匣容量 + item.Value.clip;
            // The clip's max field repeats the computed value; compared with inverse false.
            diff = nowGun.Detail.彈匣容量 + nowGun.Value.clip;
            maxValue = value;
            
            this.Clip.Value.text = value.ToString();
            this.Clip.Value.color = item.Value.clip != 0 ? Color.green : Color.white;
            this.Clip.Diff.text = (value - diff).ToString();
            this.Clip.MaxValue.text = string.Format("{0})", maxValue.ToString());
            this.SetDiffResult(value, diff, this.Clip.Diff, this.Clip.DiffIcon, false);

            // Runs last, because each SetDiffResult call above re-enabled its icon.
            if(showDiff)
            {
                this.SetDiffEmpty();
            }
        }

        private void SetEmptyInfo()
        {
            this.Attribute.Clear();
            this.AttributeDamage.Clear();
            this.WeaponDamage.Clear();
            this.Critical.Clear();
            this.Penetrate.Clear();
            this.Rate.Clear();
            this.Preheat.Clear();
            this.Steability.Clear();
            this.Precise.Clear();
            this.Reload.Clear();
            this.Clip.Clear();
        }

        private void SetDiffEmpty()
        {
            this.Attribute.HideDiff();
            this.AttributeDamage.HideDiff();
            this.WeaponDamage.HideDiff();
            this.Critical.HideDiff();
            this.Penetrate.HideDiff();
            this.Rate.HideDiff();
            this.Preheat.HideDiff();
            this.Steability.HideDiff();
            this.Precise.HideDiff();
            this.Reload.HideDiff();
            this.Clip.HideDiff();
        }

        /// <summary>
        /// diff holds the current gun's value, not a difference. inverse reverses which direction
        /// counts as better.
        /// </summary>
        private void SetDiffResult(float value, float diff, Text diffText, Image diffIcon, bool inverse)
        {
            diffIcon.enabled = true;
            // The current gun is higher. Without inverse the item is worse, so it gets the
            // negative colour and the arrow rotated 180 degrees; with inverse it gets the positive
            // colour and no rotation.
            if (diff > value)
            {
                diffIcon.sprite = mArrowSprite;
                diffIcon.rectTransform.SetHeight(32);
                diffText.color = inverse ? POSITIVE_COLOR : NEGATIVE_COLOR;
                diffIcon.color = inverse ? POSITIVE_COLOR : NEGATIVE_COLOR;
                diffIcon.rectTransform.localEulerAngles = inverse ? Vector3.zero : new Vector3(0, 0, 180);
            }
            else if (diff == value)
            {
                // Exact float equality picks the equal case; the equal sprite is shown white at
                // height 8.
                diffIcon.sprite = mEqualSprite;
                diffIcon.rectTransform.SetHeight(8);
                diffText.color = EQUAL_COLOR;
                diffIcon.color = EQUAL_COLOR;
                diffIcon.rectTransform.localEulerAngles = Vector3.zero;
            }
            else
            {
                // The item is higher, which mirrors the first case.
                diffIcon.sprite = mArrowSprite;
                diffIcon.rectTransform.SetHeight(32);
                diffText.color = inverse ? NEGATIVE_COLOR : POSITIVE_COLOR;
                diffIcon.color = inverse ? NEGATIVE_COLOR : POSITIVE_COLOR;
                diffIcon.rectTransform.localEulerAngles = inverse? new Vector3(0, 0, 180) : Vector3.zero;
            }
        }

        private void SetupTween()
        {
            // Tweens a plain float from 0 to 1 over a fixed 0.4 s, independent of any page tweener
            // duration.
            mParameterShowTween = DOTween.To(ShowParameterTween_OnExecute, 0f, 1f, 0.4f)
                                          .SetAutoKill(false)
                                          .Pause()
                                          .OnPlay(ShowParameterTween_OnPlay)
                                          .OnComplete(ShowParameterTween_OnComplete)
                                          .OnRewind(ShowParameterTween_OnComplete);

            // Marked backwards so the first Flip in ParametersButton_OnClick turns it forward,
            // opening this panel.
            mParameterShowTween.isBackwards = true;
        }

        void ShowParameterTween_OnExecute(float value)
        {
            var v = Vector3.zero;
            
            // The toggle button's graphic turns from 0 to 180 degrees with the tween.
            v.z = 180 * value;
            m_ShowAttributeButton.targetGraphic.rectTransform.localEulerAngles = v;

            v = this.Transform.anchoredPosition3D;
            // Example at 0.5: the button sits at 90 degrees, this panel at y 345 with alpha 0.5,
            // and the extra panel at y 218 with alpha 0.5.
            v.y = 690 * value;
            this.CanvasGroup.alpha = value;
            this.Transform.anchoredPosition = v;

            // The extra panel gets the complement, so one panel fades in while the other fades
            // out.
            value = 1f - value;

            v = this.mExtraInfo.Transform.anchoredPosition3D;
            v.y = 436 * value;
            this.mExtraInfo.CanvasGroup.alpha = value;
            // The 3D position is read and then assigned to the 2D anchoredPosition, which keeps x
            // and y.
            this.mExtraInfo.Transform.anchoredPosition = v;
        }

        public void ParametersButton_OnClick()
        {
            IsOpen = !IsOpen;
            // Flip reverses direction from the current position, so a click mid-animation turns it
            // back without a jump.
            mParameterShowTween.Flip();
            mParameterShowTween.Play();
        }

        void ShowParameterTween_OnPlay()
        {
            // The panel about to appear gets its canvas enabled at the start: the extra panel when
            // going backwards, this panel when going forward.
            if (mParameterShowTween.isBackwards)
            {
                mExtraInfo.Canvas.enabled = true;
            }
            else
            {
                this.Canvas.enabled = true;
            }
        }

        void ShowParameterTween_OnComplete()
        {
            // Both OnComplete and OnRewind come here. A backwards end means 0 was reached, so this
            // panel is hidden; a forward end hides the extra panel.
            if(mParameterShowTween.isBackwards)
            {
                this.Canvas.enabled = false;
            }
            else
            {
                mExtraInfo.Canvas.enabled = false;
            }
        }
    }
}
