/*
 * Declares a mode point with an id, init state, variadic initialisation and a visibility toggle.
 */
namespace Ixvirex
{
    public interface IModePoint
    {
        int ID{get;}
        bool Inited{get;}
        void Init(params object[] args);
        void SetVisible(bool _visible);
    }
}
