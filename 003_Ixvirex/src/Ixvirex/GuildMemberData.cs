/*
 * Holds one guild member's picture URL, name, level, medal, job and fuid, copied once from a
 * GuildMembers record when the object is built and exposed through read-only properties. Nothing
 * in the class sets Location or Contribution, so they keep their empty-string start values.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace Ixvirex
{
    public sealed class GuildMemberData
    {
        private string mPic_url;
        private string mName;
        private int mLevel;
        private int mMedal;
        private int mjob;
        private string mFuid;

        /// <summary>
        /// Both start as empty strings rather than null, so readers of Location and Contribution
        /// get a string even though nothing here assigns them.
        /// </summary>
        private string mLocation = string.Empty;
        private string mContribution = string.Empty;

        /// <summary>
        /// Copies the six fields one by one. The properties return these copies rather than reading
        /// through to _data.
        /// </summary>
        public GuildMemberData(GuildMembers _data)
        {
            mPic_url = _data.pic_url;
            mName = _data.name;
            mLevel = _data.level;
            mMedal = _data.medal;
            mjob = _data.job;
            mFuid = _data.fuid;
        }

        public string Pic_url
        {
            get
            {
                return mPic_url;
            }
        }
        public string Name
        {
            get
            {
                return mName;
            }
        }
        public int Level
        {
            get
            {
                return mLevel;
            }
        }
        public int Medal
        {
            get
            {
                return mMedal;
            }
        }
        public int Job
        {
            get
            {
                return mjob;
            }
        }

        public string Fuid
        {
            get
            {
                return mFuid;
            }
        }

        public string Location
        {
            get
            {
                return mLocation;
            }
        }

        public string Contribution
        {
            get
            {
                return mContribution;
            }
        }

    }
}
