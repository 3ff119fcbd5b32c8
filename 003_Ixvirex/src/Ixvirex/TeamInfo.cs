/*
 * Keeps the current team's member array and turns each new array into alerts and events.
 * TeamInfoHandle compares the incoming members with the stored ones by fuid to find who left, who
 * joined and whether the local player dropped out. It then stores the new array and reports the
 * changes through ShowTeamAlert and the static events. ShowTeamAlert builds localized texts,
 * broadcasting other players' moves via Event_Broadcast and opening MembersTeamInvitePanel when
 * the local player leaves. TeamSize, IsHost and TeamMate read the stored state, which Clear
 * resets.
 */
using System;
using System.Collections.Generic;
using Ixvirex.LobbyUI;
using UnityEngine;
using Ixvirex.UI.Lobby;

namespace Ixvirex
{
    public class TeamInfo : SingletonBase<TeamInfo>
    {
        public JfxMember TeamMate
        {
            get
            {
                return this.mTeammate;
            }
        }

        public int TeamSize
        {
            get
            {
                if (this.mMembers != null)
                {
                    return this.mMembers.Length;
                }
                return 0;
            }
        }

        public bool IsHost
        {
            get
            {
                if (this.mMembers == null || this.mMembers.Length == 0)
                {
                    return false;
                }
                // The first entry in the member array is taken as host and compared by fuid with
                // the local user.
                return this.mMembers[0].fuid == ClientData.Instance.UserData.fuid;
            }
        }

        public void Clear()
        {
            this.mMembers = null;
            this.mTeammate = null;
            this.IsTeamCreated = false;
        }

        public void MemberCancelHandle(SMemberCancel _data)
        {
            if (_data.IsSucceed)
            {
                string title = Localization.Get("介面文字/組隊競技");
                // The cancelling member's name fills the localized template; nothing is shown on a
                // failed cancel or when no LobbyModal exists.
                string text = string.Format(Localization.Get("介面文字/隊友取消配桌"), _data.name);
                if (LobbyModal.IsExists)
                {
                    LobbyModal.Instance.MembersTeamInvitePanel.Show(new object[]
                    {
                        false,
                        title,
                        text
                    });
                }
            }
        }

        public void TeamInfoHandle(JfxMember[] _members)
        {
            // Reset on each call; it ends up as the last member whose fuid differs from the local
            // user's, or null when there is none.
            this.mTeammate = null;
            string myFuid = ClientData.Instance.UserData.fuid;
            List<JfxMember> joinedMembers = new List<JfxMember>();
            List<JfxMember> leftMembers = new List<JfxMember>();
            bool myselfLeft = false;

            // With both old and new lists, each side is scanned against the other by fuid: old
            // [me, B] and new [me, C] give B as left, C as joined and C as teammate.
            if (this.mMembers != null && _members != null)
            {
                // 找出離開的成員
                foreach (JfxMember oldMember in this.mMembers)
                {
                    bool isMyself = oldMember.fuid == myFuid;
                    bool hasLeft = true;
                    foreach (JfxMember newMember in _members)
                    {
                        if (oldMember.fuid == newMember.fuid)
                        {
                            hasLeft = false;
                        }
                    }

                    if (hasLeft)
                    {
                        leftMembers.Add(oldMember);
                        if (isMyself)
                        {
                            myselfLeft = true;
                        }
                    }
                }

                // 找出新加入的成員
                foreach (JfxMember newMember in _members)
                {
                    bool isNew = true;
                    if (newMember.fuid != myFuid)
                    {
                        this.mTeammate = newMember;
                    }

                    foreach (JfxMember oldMember in this.mMembers)
                    {
                        if (newMember.fuid == oldMember.fuid)
                        {
                            isNew = false;
                        }
                    }

                    if (isNew)
                    {
                        joinedMembers.Add(newMember);
                    }
                }
            }
            else if (_members != null)
            {
                // A first list after no team yields a teammate but no join alerts, since there is
                // nothing to compare against.
                foreach (JfxMember member in _members)
                {
                    if (member.fuid != myFuid)
                    {
                        this.mTeammate = member;
                    }
                }
            }
            else if (this.mMembers != null && this.mMembers.Length > 1 && _members == null)
            {
                // Losing a team of more than one member counts as the local player leaving; losing
                // a one-member team raises no alert but still fires Event_LeaveTeam below.
                myselfLeft = true;
            }

            // Stored only after the diff, since the loops above read the previous array.
            this.mMembers = _members;

            if (myselfLeft)
            {
                // When the local player is gone, only this alert is shown; the per-member leave
                // and join alerts and Event_NewMemberJoined are skipped.
                this.ShowTeamAlert(TeamInfo.TeamState.MyselfLeave, string.Empty);
            }
            else
            {
                List<string> joinedFuids = new List<string>();
                foreach (JfxMember leftMember in leftMembers)
                {
                    this.ShowTeamAlert(TeamInfo.TeamState.SomebodyLeave, leftMember.name);
                }

                foreach (JfxMember joinedMember in joinedMembers)
                {
                    joinedFuids.Add(joinedMember.fuid);
                    this.ShowTeamAlert(TeamInfo.TeamState.SomebodyJoin, joinedMember.name);
                }

                // Joined fuids go out as one batch after all the join alerts.
                if (joinedFuids.Count > 0 && TeamInfo.Event_NewMemberJoined != null)
                {
                    TeamInfo.Event_NewMemberJoined(joinedFuids);
                }
            }

            // Fires whenever a null list arrives, whether or not the local player's leave alert
            // was shown.
            if (_members == null && TeamInfo.Event_LeaveTeam != null)
            {
                TeamInfo.Event_LeaveTeam();
            }
        }

        private void ShowTeamAlert(TeamInfo.TeamState _situation, string _alertPlayerName)
        {
            // Passed as the panel's first argument, the same false value that MemberCancelHandle
            // passes.
            bool success = false;
            string title = Localization.Get("介面文字/組隊競技");
            string text = string.Empty;
            // Other players' joins and leaves are only broadcast as text; the local player's leave
            // opens MembersTeamInvitePanel when a LobbyModal exists.
            switch (_situation)
            {
                case TeamInfo.TeamState.SomebodyJoin:
                    text = string.Format(Localization.Get("介面文字/隊友加入隊伍"), _alertPlayerName);
                    if (TeamInfo.Event_Broadcast != null)
                    {
                        TeamInfo.Event_Broadcast(text);
                    }
                    break;
                case TeamInfo.TeamState.TeamCreateSuccess:
                    LoggerBase<Raldalor>.Log("team_info create team success");
                    break;
                case TeamInfo.TeamState.SomebodyLeave:
                    text = string.Format(Localization.Get("介面文字/隊友離開隊伍"), _alertPlayerName);
                    if (TeamInfo.Event_Broadcast != null)
                    {
                        TeamInfo.Event_Broadcast(text);
                    }
                    break;
                case TeamInfo.TeamState.MyselfLeave:
                    text = Localization.Get("介面文字/離開隊伍");
                    if (LobbyModal.IsExists)
                    {
                        LobbyModal.Instance.MembersTeamInvitePanel.Show(new object[]
                        {
                            success,
                            title,
                            text
                        });
                    }
                    break;
                case TeamInfo.TeamState.NoChange:
                    break;
                default:
                    DebugHelper.LogWarningFormat("Unhandled team_info state: {0}", new object[]
                    {
                        _situation
                    });
                    break;
            }
        }

        private JfxMember[] mMembers;

        private JfxMember mTeammate;

        public bool IsTeamCreated;

        public string TeamRoomID;

        /// <summary>
        /// Static, so handlers stay attached across Clear until their owners remove them.
        /// </summary>
        public static event Action<string> Event_Broadcast;

        public static event Action<List<string>> Event_NewMemberJoined;

        public static event Action Event_LeaveTeam;

        private enum TeamState
        {
            Unknown,
            SomebodyJoin,
            TeamCreateSuccess,
            SomebodyLeave,
            MyselfLeave,
            NoChange
        }
    }
}
