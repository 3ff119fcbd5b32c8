/*
 * Mission categories None, Daily, Archivement, Special and Limit, numbered 0 to 4.
 */
namespace Ixvirex
{
    public enum MissionType
    {
        None,
        Daily,
        Archivement,
        Special,
        Limit,
    }
}
