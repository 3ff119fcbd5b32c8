/*
 * Network signal levels, ordered from None at 0 up to Strong at 3.
 */
namespace Ixvirex
{
    public enum NetworkSignal
    {
        None,
        Weak,
        Normal,
        Strong
    }
}
