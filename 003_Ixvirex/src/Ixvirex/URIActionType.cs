namespace Ixvirex {

	/// <summary>
    /// URI Scheme Action Type
    /// </summary>
    public enum URIActionType {
        /// <summary>
        /// Action carried in a URI scheme link; None means no action.
        /// </summary>
        None,
        JoinTeamByInviteCode,
        InputActivationCode,
    }
}
