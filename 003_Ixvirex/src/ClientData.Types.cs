using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;

/// <summary>
/// ClientData's nested types: the lazy singleton, command waits, player detail, vouchers and the
/// invite download reply.
/// </summary>
public partial class ClientData
{
    /// <summary>Created on first use, on the main thread (ClientData.Initialize touches it at start).</summary>
    private static class Singleton
    {
        internal static readonly ClientData Instance = new ClientData();
    }

    /// <summary>The same client data, named as a manager by the members pages.</summary>
    public static class ClientDataManager
    {
        public static ClientData Instance { get { return ClientData.Instance; } }
    }

    /// <summary>
    /// A wait for the next reply of one command (ClientData.WaitCommand). Done once the reply has
    /// been handled; yield on Wait() to resume then.
    /// </summary>
    public class WaitUnit : CustomYieldInstruction
    {
        public WaitUnit(string _command)
        {
            Command = _command;
        }

        public string Command { get; private set; }

        public bool IsDone { get; private set; }

        /// <summary>Raised with the command and its reply text.</summary>
        public event Action<string, string> Event_OnDone = delegate { };

        public override bool keepWaiting { get { return !IsDone; } }

        public CustomYieldInstruction Wait()
        {
            return this;
        }

        internal void Done(string _value)
        {
            IsDone = true;
            Event_OnDone(Command, _value);
        }
    }

    /// <summary>What the player info page shows of a player (oneself or another).</summary>
    public class PlayerDetailData
    {
        public class RoleData
        {
            public string Role;
            public string TableID;
            public int Level;
            public int Exp;
            public int Force;
            public string EquippedSkin;
            public string WeaponID;
            public string WeaponIcon;
            public int WeaponLevel;
            public int WeaponRank;
        }

        public string UID;
        public string Nickname;
        public bool IsMe;
        public int Level;
        public int Exp;
        public float FirePower;
        public string HeadIconURL;
        public UserDataUnit.Record GameRecord = new UserDataUnit.Record();
        public RankGroupType RankGroup;
        public Dictionary<RankGroupType, int> RankRecord = new Dictionary<RankGroupType, int>();
        public List<RoleData> Roles = new List<RoleData>();
    }

    /// <summary>A weapon voucher held in the backpack.</summary>
    public class VoucherInBackpack
    {
        public string ItemID;
        public int Count;
        public string BackpackID;
    }

    /// <summary>Reply of invite_download: the player's invite code and its rewards.</summary>
    [Serializable]
    public class SInviteDownload : SCommonResult
    {
        [Serializable]
        public class Reward
        {
            public string item_id;
            public int num;
            public int times;
        }

        public string str;
        public string html;
        public string invite_code;
        public int used_times;
        public int max_times;
        public Reward[] reward;
    }
}
