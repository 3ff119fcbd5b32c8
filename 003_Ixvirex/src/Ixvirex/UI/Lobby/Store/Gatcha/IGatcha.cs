namespace Ixvirex.UI.Lobby.Store.Gatcha
{
    /// <summary>
    /// 가챠 동작을 할 수 있는 인터페이스
    /// </summary>
    public interface IGatcha
    {
        /// <summary>
        /// 아이템 1개 뽑기
        /// </summary>
        void DrawOneGacha();

        /// <summary>
        /// 아이템 10개 뽑기
        /// </summary>
        void DrawTenGacha();
    }
}
