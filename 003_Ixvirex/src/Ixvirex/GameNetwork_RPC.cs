namespace Ixvirex
{
    internal partial class GameNetwork
    {
    }
}
