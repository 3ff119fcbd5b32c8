/*
 * Holds one scene-wide handle to the Facebook invite component and forwards its actions to a
 * FacebookUtility. Awake stores the instance in the static field that Instance returns.
 * RandomFriends clears mInviteList before asking the utility for a fresh pick. SendInvitation
 * sends that list, or, when it is empty, hides the loading modal and shows a localized notice with
 * no confirm handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Ixvirex.UI.Lobby.SocialUtility;

public class FacebookInteract : MonoBehaviour
{
    private static FacebookInteract SharedInstance;
    public FacebookUtility mFacebook = new FacebookUtility();
    public List<string> mInviteList = new List<string>();

    public static FacebookInteract Instance
    {
        get
        {
            return SharedInstance;
        }
    }

    void Awake()
    {
        SharedInstance = this;
    }

    void Destroy()
    {
        SharedInstance = null;
    }

    //登入或取得前五個名單
    public void AcoountFunction()
    {
        // Login starts only when InviteCount is above zero; at zero or below the call does
        // nothing.
        if (ClientData.Instance.FbData.InviteCount > 0)
        {
            mFacebook.LoginWithCompetence();
        }
    }

    //隨機前五個
    public void RandomFriends()
    {
        mInviteList.Clear();
        mFacebook.RandomFriends();
    }

    public void SendInvitation()
    {
        if (mInviteList.Count > 0)
            mFacebook.SendFBRequest(mInviteList);
        else
        {
            Ixvirex.LobbyModal.Instance.LoadingModal.Hide();
            Ixvirex.LobbyModal.Instance.CommunityFBAccountModal.Show(new object[] { Ixvirex.Localization.Get("FB邀請/說明10") });
            Ixvirex.LobbyModal.Instance.CommunityFBAccountModal.Event_Confirm = null;
        }
    }

    private void Event_FBFriendsRandom()
    {
        this.RandomFriends();
    }


}
