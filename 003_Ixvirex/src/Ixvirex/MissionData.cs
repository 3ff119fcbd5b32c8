/*
 * Holds one mission's server state in fields marked for Unity serialization, plus the Data_Mission
 * row looked up once by id in the constructor. Update overwrites progress, target, reward flag,
 * visibility and end time from a dictionary, caches the end time as a DateTime and recomputes
 * State, so each refresh should go through Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

namespace Ixvirex
{
    [Serializable]
    public class MissionData
    {
        [SerializeField]
        private string mission_id;
        [SerializeField]
        private int progress;
        [SerializeField]
        private int target;
        [SerializeField]
        private int reward;
        [SerializeField]
        private int visible;
        [SerializeField]
        private int until;
        private Data_Mission mDetail;
        private DateTime mCachedUntilDateTime;

        public MissionData(Dictionary<string, object> dic)
        {
            mission_id = ObjectUtility.GetStringValue(dic, "mission_id", string.Empty);
            Data.Mission.TryGet(mission_id, out mDetail);
            Update(dic);
        }

        #region //==== Properties ====
        public string Id { get { return mission_id; } }
        public int CurrentProgress { get { return progress; } }
        public int TargetProgress { get { return target; } }
        /// <summary>
        /// Visible is true for any non-zero value including -1, while IsEnable holds only for 1.
        /// </summary>
        public bool Visible { get { return visible != 0; } }
        public bool IsEnable { get { return visible == 1; } }
        public int Until { get { return until; } }
        public Data_Mission Detail { get { return mDetail; } }
        public DateTime CachedUntilDateTime { get { return mCachedUntilDateTime; } }
        public MissionState State { get; private set; }
        #endregion

        #region //==== Method ====
        public void Update(Dictionary<string, object> dic)
        {
            // Every key missing from the dictionary resets its field to 0 rather than keeping the
            // previous value.
            progress = ObjectUtility.GetIntValue(dic, "progress", 0);
            target = ObjectUtility.GetIntValue(dic, "target", 0);
            reward = ObjectUtility.GetIntValue(dic, "reward", 0);
            visible = ObjectUtility.GetIntValue(dic, "visible", 0);
            until = ObjectUtility.GetIntValue(dic, "until", 0);
            mCachedUntilDateTime = Utility.GetDateTime(until);
            UpdateState();
        }
        private void UpdateState()
        {
            // Checked in order, so a claimed reward beats completion; with progress and target
            // both 0, for example both keys absent, the mission counts as Complete, and visible -1
            // only matters when progress is 0 or less.
            if(reward == 1) { State = MissionState.GotReward; }
            else if(progress >= target) { State = MissionState.Complete; }
            else if(progress > 0) { State = MissionState.Progressing; }
            else if(visible == -1) { State = MissionState.Disable; }
            else { State = MissionState.NotComplete; }
        }
        #endregion
    }
}
