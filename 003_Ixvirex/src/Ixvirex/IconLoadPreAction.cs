/*
 * Choices for an icon's state before a load: ToBlack, Keep or Default.
 */
namespace Ixvirex {
    public enum IconLoadPreAction
    {
        ToBlack,
        Keep,
        Default,
    }
}
