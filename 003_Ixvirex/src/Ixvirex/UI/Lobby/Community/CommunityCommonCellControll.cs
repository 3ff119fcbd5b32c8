/*
 * Base for controllers that fill a shared community list cell. SetView attaches or detaches the
 * CommunityCommonCellView and lets subclasses react through OnRemoveView and OnSetView. ShowUI and
 * SetRanking then write to whichever view is attached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community
{
    public abstract class CommunityCommonCellControll : ICommunityCellControll
    {
        protected CommunityCommonCellView mView;
        protected List<UIBehaviour> mUIElements = new List<UIBehaviour>();

        public abstract void RefreshCellView();

        /// <summary>
        /// Set mView
        /// 可以重載來定義
        /// </summary>
        /// <param name="newView"></param>
        protected abstract void OnSetView(CommunityCommonCellView newView);

        /// <summary>
        /// Remove mView
        /// 可以重載來定義
        /// </summary>
        /// <param name="oldView"></param>
        protected abstract void OnRemoveView(CommunityCommonCellView oldView);

        /// <summary>
        /// 底層CellView設定
        /// </summary>
        /// <param name="view"></param>
        public void SetView(CommunityCommonCellView view)
        {
            // OnRemoveView receives the previous view, which is null on the first attach.
            // OnSetView receives the new one, which is null on detach. Setting the same view again
            // calls neither.
            if (mView != view)
            {
                // 執行移除View前的邏輯
                OnRemoveView(mView);
                mView = view;
                OnSetView(view);
            }
        }

        /// <summary>
        /// 顯示UI 統一用這個
        /// </summary>
        protected void ShowUI()
        {
            // Only elements that have been placed in mUIElements are turned on.
            for (int i = 0; i < mUIElements.Count; i++)
            {
                mUIElements[i].enabled = true;
            }
        }

        protected void SetRanking(int rank)
        {
            // A rank that has an icon shows the icon and hides the number. When the icon is null,
            // for example for a rank of 57, the text "57" is shown instead. mView must be set
            // before this is called.
            Sprite rankIcon = Ixvirex.Lobby.GetPlayerRankIcon(rank);
            if (null != rankIcon)
            {
                mView.HeaderIcon.enabled = true;
                mView.HeaderText.enabled = false;
                mView.HeaderIcon.sprite = rankIcon;
            }
            else
            {
                mView.HeaderIcon.enabled = false;
                mView.HeaderText.enabled = true;
                mView.HeaderText.text = rank.ToString();
            }
        }
    }
}
