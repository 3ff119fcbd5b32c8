namespace Ixvirex
{
    /// <summary>Who wrote a log entry: one value per logger tag; None for plain engine logs.</summary>
    public enum DebugUser
    {
        None,
        Fred,
        Dean,
        Willy,
        Solrenia,
        Raldalor,
        Norvebex,
        Evbetec,
        LOG,
        Log
    }
}
