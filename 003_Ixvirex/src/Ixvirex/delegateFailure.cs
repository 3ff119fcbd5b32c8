/*
 * A failure callback that takes a title and a context string; ILoginFlow uses it for OnFailure.
 */
namespace Ixvirex
{
    public delegate void delegateFailure(string _title, string _context);
}
