/*
 * A full-screen dialog that confirms an answer to a friend request. Show takes title text, message
 * text, a uid and a bool, and the confirm button later sends accept or reject for that uid through
 * FriendUtility, then closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Community.Friends
{
    public class CommunityFriendResponsePanel : FullScreenDialog
    {
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private Text m_MessageText;

        private string mUid;
        private bool mIsAgree;

        public override void Show(params object[] args)
        {
            try
            {
                if (args.Length > 2)
                {
                    m_TitleText.text = args[0] as string;
                    m_MessageText.text = args[1] as string;
                    mUid = args[2] as string;
                    // A fourth argument that is not a bool makes this unboxing throw; the catch
                    // logs it, base.Show is skipped and the dialog stays hidden.
                    mIsAgree = (bool)args[3];
                    base.Show(args);
                }
            }
            catch (Exception ex)
            {
                DebugHelper.LogException(ex);
            }
        }

        protected override void ConfirmButton_OnClick()
        {
            if (mIsAgree)
                FriendUtility.AcceptFriend(mUid);
            else
                FriendUtility.RejectFriend(mUid);
            Hide();
        }
    }
}
