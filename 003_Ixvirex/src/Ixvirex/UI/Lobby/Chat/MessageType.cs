namespace Ixvirex.UI.Lobby.Chat {
    /// <summary>
    /// Types of chat message; All is used for filtering.
    /// </summary>
    public enum MessageType {
		All,
		Public,
		System,
		Whisper,		//密語
		TeamRequest,	//鎖定鈕發出的邀請訊息
		WhisperWarning,	//密語失敗互相通知
		Team,			//組隊系統訊息
		LobbyTeamRequest,//小隊鈕發出的邀請戰隊訊息
   	}
}
