/*
 * A request whose timeout does nothing, and which never shows a loading modal or retry dialog.
 */
using Ixvirex.UI.Lobby;
using UnityEngine;

namespace Ixvirex.UI
{
    class BackgroundReq : RequestBase
    {
        public BackgroundReq(string _cmd) : 
            base(_cmd)
        { }

        public override void TimeoutHandler()
        {
        }
    }
}
