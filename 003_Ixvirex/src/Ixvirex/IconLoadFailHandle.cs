/*
 * Options for an icon load failure: do nothing, or load the default icon.
 */
namespace Ixvirex
{
    public enum IconLoadFailHandle
    {
        None,
        LoadDefaultIcon,
    }
}
