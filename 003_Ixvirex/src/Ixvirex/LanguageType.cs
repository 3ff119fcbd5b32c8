/*
 * Supported language codes: zh_tw is 0 and en_us is 1.
 */
namespace Ixvirex
{
    public enum LanguageType
    {
        zh_tw,
        en_us,
    }
}
