/*
 * Declares two read-only string properties, Who and Scetion, for implementers to supply.
 */
namespace Ixvirex
{
    public interface ISingle_Section_2_Local
    {
        string	Who{get;}
        string	Scetion{get;}
    }
}
