/*
 * Base for skills whose button icon flashes while special targets are recorded. The icon tint
 * depends on how many targets are held. IconFlash_co records the button's original alpha once,
 * then pulses the icon alpha every frame until mSpecialTargetList is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    /// <summary>
    /// 技能接收資訊後會閃爍的範本
    /// </summary>
    public abstract class Skill_FlashIcon : Skillbase
    {
        protected bool mInited;
        /// <summary>
        /// Seconds between flips of the target alpha.
        /// </summary>
        protected float mFlashReverse = 0.2f;
        protected float mOriginAlpha = .5f;

        protected Coroutine mIconFlashCo;
        protected List<int> mSpecialTargetList = new List<int>();
        protected virtual Color mIconColor
        {
            get
            {
                // The RGB tint steps by target count: 0 gives white, 1 pale yellow, 2 orange, 3
                // red, and 4 or more magenta.
                switch (mSpecialTargetList.Count)
                {
                    case 0: return new Color(1f, 1, 1);
                    case 1: return new Color(1, 1, 0.39f);
                    case 2: return new Color(1, 0.54f, 0);
                    case 3: return new Color(1, 0, 0);
                    default: return new Color(1f, 0, 0.78f);
                }
            }
        }

        public Skill_FlashIcon()
        {

        }

        public Skill_FlashIcon(SkillData _data) : base(_data)
        {

        }

        private void RecordOriginAlpha()
        {
            if (!mInited)
            {
                // Read only once, so later calls keep the first recorded alpha even if the button
                // colors change.
                mOriginAlpha = mUI.UIButton.colors.normalColor.a;
                mInited = true;
            }
        }

        protected IEnumerator IconFlash_co()
        {
            RecordOriginAlpha();

            var colors = mUI.UIButton.colors;
            // The button is opaque white while targets exist. Otherwise it returns to its recorded
            // alpha.
            var c = mSpecialTargetList.Count > 0 ? Color.white : new Color(1f, 1, 1, mOriginAlpha);
            colors.highlightedColor = c;
            colors.normalColor = c;
            mUI.UIButton.colors = colors;
            mUI.UIIcon.color = Color.white;

            float timer = 0f;
            float iconAlpha = .1f;
            float targetAlpha = 1f;

            while (mSpecialTargetList.Count > 0)
            {
                // Moves 40% of the way to the target each frame. From 0.1 toward 1 that gives
                // 0.46, then 0.676, and so on.
                iconAlpha = Mathf.Lerp(iconAlpha, targetAlpha, .4f);
                mUI.UIIcon.color = new Color(mIconColor.r, mIconColor.g, mIconColor.b, iconAlpha);

                timer += Time.deltaTime;
                if (timer >= mFlashReverse)
                {
                    timer = 0f;
                    // The exact float comparison works because targetAlpha is only ever assigned
                    // the literals 1 and 0.15.
                    targetAlpha = targetAlpha == 1f ? .15f : 1f;
                }

                // The loop ends once the list is empty, and the icon keeps the last color it was
                // given.
                yield return null;
            }
        }
    }
}
