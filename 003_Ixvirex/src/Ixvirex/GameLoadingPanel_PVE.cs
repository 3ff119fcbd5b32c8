/*
 * Loading screen for single-player and tutorial modes. Initial rebuilds LoadingRoleTable with only
 * the local player's entry, taking the first role, skin and weapon from RoleInfo; GameLoading
 * writes load progress into that entry and calls UpdateLoadProgress, which moves the fill bar and
 * percentage toward it. Start plays the border and pulsing text tweens, and Update changes the tip
 * text every few seconds.
 */
using Ixvirex.Networking;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Ixvirex
{
public class GameLoadingPanel_PVE : MonoBehaviour, IGameLoadingPanel
{  
    private const float TIP_FRESH_TIME = 3f;
    private const string BACK_GROUND_TEXTURE = "pic/login/bg_login";

    [SerializeField]
    private CanvasGroup m_CanvasGroup;
    [SerializeField]
    private Image m_Progress;
    [SerializeField]
    private RawImage m_BackGround;
    [SerializeField]
    private Text m_Tip;
    [SerializeField]
    private Text m_Percent;
    [SerializeField]
    private Text m_LoadingText;
    [SerializeField]
    private RectTransform m_BackGround_Top;
    [SerializeField]
    private RectTransform m_BackGround_Bottom;

    /// <summary>
    /// Starts at 0, so the first Update shows a tip at once.
    /// </summary>
    private float mTipFreshTime;
    private Tweener mTweener;  

    void Start()
    {
        //黑色條帶效果
        mTweener = m_BackGround_Top.DOSizeDelta(new Vector2(0, 80), 0.5f); 
        mTweener = m_BackGround_Bottom.DOSizeDelta(new Vector2(0, 280), 0.5f);
        //===================

        //讀取文字淡入淡出
        m_LoadingText.color = Color.white;
        // Loops forever, back and forth over one second, between white and half-transparent grey.
        mTweener = m_LoadingText.DOColor(new Color(0.5f, 0.5f, 0.5f, 0.5f), 1);
        mTweener.SetEase(Ease.Linear);
        mTweener.SetLoops(-1, LoopType.Yoyo);
        //===================

        m_Progress.fillAmount = 0;
    }
	
    void OnDestroy()
    {
        mTweener.Kill(true);
    }

	void Update ()
    {
        mTipFreshTime -= Time.deltaTime;

        if (mTipFreshTime <= 0)
        {
            mTipFreshTime = TIP_FRESH_TIME;
            // Picks a new localized tip, then waits TIP_FRESH_TIME seconds before the next.
            m_Tip.text = Localization.Utility.GetLoadingTip(1, 15);
        }
	}

    public void Initial()
    {
        IconLoader loader = new IconLoader(m_BackGround, Undead.Instance, IconLoadPreAction.ToBlack);
        loader.Load(BACK_GROUND_TEXTURE, string.Empty);

        // 加入自己在LoadingTable的資料
        var loadingTable = ClientData.Instance.GameRoom.LoadingRoleTable;
        var myRID = ClientData.Instance.GameRoom.Rid;

        // Entries from any earlier room are cleared, so the table holds at most the local player.
        loadingTable.Clear();

        if (ClientData.Instance.GameRoom.RoleInfo != null &&
            ClientData.Instance.GameRoom.RoleInfo.ContainsKey(myRID))
        {
            var roleData = ClientData.Instance.GameRoom.RoleInfo[myRID];
            var loadingRoleData = new LoadingRoleData();
            loadingRoleData.Rid = myRID;
            loadingRoleData.Name = roleData.NickName;
            loadingRoleData.Role = roleData.RoleList[0];
            loadingRoleData.Skin = roleData.SkinList[0];
            loadingRoleData.Record = 0;
            loadingRoleData.Force = 0f;
            loadingRoleData.Weapon = roleData.WeaponList[0].ItemID;
            loadingRoleData.Team = 1;
            loadingRoleData.Progress = 0f;
            loadingRoleData.PanelIndx = 0;

            loadingTable.Add(loadingRoleData.Rid, loadingRoleData);
        }
   }

    /// <summary>
    /// Snaps to the target within 0.1, otherwise moves 20% of the gap per call; e.g. fill 0.2
    /// toward 0.8 becomes 0.32. The percentage is truncated, so 0.999 shows 99%.
    /// </summary>
    public void UpdateLoadProgress()
    {
        var roomData = ClientData.Instance.GameRoom;

        if (roomData.LoadingRoleTable.ContainsKey(roomData.Rid))
        {
            var _progress = roomData.LoadingRoleTable[roomData.Rid].Progress;

            if (Mathf.Abs(m_Progress.fillAmount - _progress) < 0.1f)
            {
                m_Progress.fillAmount = _progress;
            }
            else
            {
                m_Progress.fillAmount = Mathf.Lerp(m_Progress.fillAmount, _progress, 0.2f);
            }

            m_Percent.text = string.Format("{0}%", (int)(_progress * 100));
        }  
    }

    /// <summary>
    /// Fades the whole panel out over 0.5 seconds.
    /// </summary>
    public YieldInstruction FadeOut()
    {
        return m_CanvasGroup.DOFade(0, 0.5f).WaitForCompletion();
    }
}
}
