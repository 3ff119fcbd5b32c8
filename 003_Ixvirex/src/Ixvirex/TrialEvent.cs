/*
 * Formats a member role's end date as year/month/day without zero padding, and falls back to a
 * fixed string.
 */
using Ixvirex.UI.Lobby.Members;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class TrialEvent
    {
        #region 格式判斷
        public string EndTime(MemberCellData mData)
        {
            // A missing role, or an EndDate of zero or less, returns the fixed fallback string
            // instead.
            if (mData.role != null && mData.role.EndDate > 0)
            {
                DateTime endTime = Utility.GetDateTime(mData.role.EndDate);
                var year = endTime.Year.ToString();
                var month = endTime.Month.ToString();
                var day = endTime.Day.ToString();
                // Month and day are not padded, so single digits stay one character.
                return year + "/" + month + "/" + day;
            }
            return "2016/8/23";
        }
        #endregion
    }
}
