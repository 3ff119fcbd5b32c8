/*
 * Shows one reward entry, an icon and a "+count" label, then rises 100 units while fading out over
 * 3 seconds and deactivates itself at the end.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial
{
    public class WeaponMaterialRequestRewardItem : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private Text m_Amount;

        private IconLoader mIconLoader;

        public void ShowReward(List<object> reward)
        {
            this.gameObject.SetActive(true);
            if (mIconLoader == null)
            {
                // Created lazily on first use and hosted on this component.
                mIconLoader = new IconLoader(m_Icon, this);
            }
            // reward[0] is the item id and reward[1] the amount, e.g. an amount of 5 shows "+5".
            string itemId = reward.GetString(0);
            mIconLoader.Load(string.Format("pic/item/{0}", Ixvirex.Lobby.GetItemFileName(itemId)), string.Empty);

            m_Amount.text = string.Format("+{0}", reward.GetInt(1));

            // Reset to opaque because the previous run's fade left alpha at 0.
            m_Icon.color = Color.white;
            m_Amount.color = Color.white;

            RectTransform rectform = transform as RectTransform;
            DOTween.Sequence()
                .Append(rectform.DOLocalMoveY(rectform.localPosition.y + 100f, 3f))
                .Join(m_Icon.DOFade(0f, 3f))
                .Join(m_Amount.DOFade(0f, 3f))
                .OnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                })
                .PlayForward();
        }
    }
}
