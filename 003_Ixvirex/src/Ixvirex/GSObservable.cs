namespace Ixvirex
{
    /// <summary>An object whose state is synced: writes it to the stream when writing, reads it back otherwise.</summary>
    public interface GSObservable
    {
        void OnObserve(GSStream stream, bool writing);
    }
}
