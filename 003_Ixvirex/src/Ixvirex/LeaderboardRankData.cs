/*
 * Holds one leaderboard entry with identity, display data, rank group, rank and scores, all set at
 * construction; only the friend flag can change later.
 */
namespace Ixvirex
{
	public sealed class LeaderboardRankData
	{
		/// <summary>
		/// Builds the local-player placeholder: IsMe true, group None, MainRole "ace", Level 1,
		/// with UID and Name left null.
		/// </summary>
		public LeaderboardRankData()
		{
			IsMe = true;

			RankGroup = RankGroupType.None;
			MainRole = "ace";
			Level = 1;
		}
			
		public LeaderboardRankData(string _UID, string _name, bool _isMe, bool _inFriendList, string _mainRole, int _level, RankGroupType _rankGroup, int _rank, int _score, int _higherScore, int _lowerScore)
		{
			UID = _UID;
			Name = _name;
			IsMe = _isMe;
			InFriendList = _inFriendList;
			MainRole = _mainRole;
			Level = _level;
			RankGroup = _rankGroup;
			Rank = _rank;
			Score = _score;
			HigherScore = _higherScore;
			LowerScore = _lowerScore;
		}
			
		public string UID { get; private set; }
		public string Name { get; private set; }
		public bool IsMe { get; private set; }
		public bool InFriendList { get; private set; }
		public string MainRole { get; private set; }
		public int Level { get; private set; }
		public RankGroupType RankGroup { get; private set; }
		public int Rank { get; private set; }
		public int Score  { get; private set; }
		public int HigherScore { get; private set; }
		public int LowerScore  { get; private set; }

		/// <summary>
		/// LeaderboardData calls this on every entry whenever the friend list changes.
		/// </summary>
		public void SetRelationship(bool _inFriendList)
		{
			InFriendList = _inFriendList; 
		}

	}
}
