/*
 * Shows the error text of a failed invited-download reply, then always passes the typed
 * SInviteDownload reply to Socket_InviteDownload.
 */
using JsonFx.Json;
using UnityEngine;

using Ixvirex;

public partial class ClientData
{
#region 被邀請玩家下載
    
    private void com_invite_download(string value)
    {
        SInviteDownload data = JsonTools.FromJson<SInviteDownload>(value);
        
        if(!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_InviteDownload!=null)
          Socket_InviteDownload(data);
    }
    
#endregion
}
