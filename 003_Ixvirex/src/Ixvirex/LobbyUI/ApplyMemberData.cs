/*
 * Read-only view of a MemberApply record: the constructor stores its picture URL, name, main role
 * and fuid, and the matching getters return them.
 */
using UnityEngine.UI;
namespace Ixvirex.LobbyUI
{
	public sealed class ApplyMemberData
	{
		public ApplyMemberData (MemberApply _data)
		{
			mPic_url = _data.pic_url;
			mName = _data.name;
			mMainRole = _data.main_role;
			mFuid = _data.fuid;
		}

		string mPic_url;
		public string Pic_url {
			get {
				return mPic_url;
			}
		}

		string mName;
		public string Name {
			get {
				return mName;
			}
		}
		int mLevel;
		public int Level {
			get {
				return mLevel;
			}
		}
		string mMainRole;
		public string MainRole {
			get {
				return mMainRole;
			}
		}
		string mFuid;
		public string Fuid {
			get {
				return mFuid;
			}
		}
	}
}
