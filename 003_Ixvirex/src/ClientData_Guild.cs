/*
 * Handles guild replies that arrive already typed through JsonTools.FromJson, so each handler
 * checks IsSucceed instead of reading "result" itself. On failure the reply's err text is shown,
 * yet the listener is still called with whatever the typed reply holds. Two handlers also keep
 * state: com_guild_detail caches the last non-null guild in mGuildDetail, exposed as GuildDetail,
 * and com_guild_member_list adds members to mGuildMemberList, exposed as GuildMemberList.
 */
using System.Collections.Generic;

using JsonFx.Json;
using UnityEngine;
using Ixvirex;

public partial class ClientData
{
    /// <summary>
    /// Returns the cached list object itself, so a caller that changes it changes the same list
    /// com_guild_member_list appends to.
    /// </summary>
    public List<GuildMemberData> GuildMemberList
    {
        get
        {
            return this.mGuildMemberList;
        }
    }
    
    public GuildUnit GuildDetail
    {
        get
        {
            return this.mGuildDetail;
        }
    }
    
#region 公會
    
    private void com_guild_list(string _data)
    {
        SGuildList data = JsonTools.FromJson<SGuildList>(_data);
        
        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildList!=null)
          Socket_GuildList(data.guilds);
    }
    
    private void com_guild_search (string _data)
    {
        SGuildSearch data = JsonTools.FromJson<SGuildSearch>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildSearch!=null)
          Socket_GuildSearch(data.guilds);
    }
    
    private void com_guild_detail (string _data)
    {
        SGuildDetail data = JsonTools.FromJson<SGuildDetail>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        // The listener runs before mGuildDetail is updated, so reading GuildDetail inside it still
        // gives the previous guild; a null guild leaves the cached one unchanged.
        if(Socket_GuildDetail!=null)
          Socket_GuildDetail(data.guild);
        if(data.guild!=null)
          mGuildDetail = data.guild;
    }
    
    /// <summary>
    /// Members are appended to the cached list, which is not cleared here.
    /// </summary>
    private void com_guild_member_list (string _data)
    {
        SGuildMemberList data = JsonTools.FromJson<SGuildMemberList>(_data);
        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        // Each GuildMembers entry is wrapped in a GuildMemberData, and a null members array adds
        // nothing. The listener gets the whole typed reply, not the wrapped list.
        if(data.members!=null)
        {
            for(int i=0;i<data.members.Length;i++)
            {
                GuildMembers guildMembers = data.members[i];
                GuildMemberData guildMemberData = new GuildMemberData(guildMembers);
                mGuildMemberList.Add(guildMemberData);
            }
        }
        if(Socket_GuildMemberList!=null)
          Socket_GuildMemberList(data);
    }

    private void com_guild_create (string _data)
    {
        SGuildCreate data = JsonTools.FromJson<SGuildCreate>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildCreate!=null)
          Socket_GuildCreate(data);
    }
    
    private void com_guild_apply_for (string _data)
    {
        SApplyFor data = JsonTools.FromJson<SApplyFor>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        // Only the success flag is passed on, so the listener learns nothing of the reply beyond
        // whether the application succeeded.
        if(Socket_GuildApplyFor!=null)
          Socket_GuildApplyFor(data.IsSucceed);
    }
    
    private void com_guild_apply_list (string _data)
    {
        SApplyList data = JsonTools.FromJson<SApplyList>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }

        if(Socket_GuildApplyList!=null)
          Socket_GuildApplyList(data.members);
    }
    
    private void com_guild_member_apply (string _data)
    {
        SMemberApply data = JsonTools.FromJson<SMemberApply>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildMemberApply!=null)
          Socket_GuildMemberApply(data.members);
    }
    
    private void com_guild_member_refuse (string _data)
    {
        SMemberRefuse data = JsonTools.FromJson<SMemberRefuse>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildMemberRefuse!=null)
          Socket_GuildMemberRefuse(data.members);
    }
    
    private void com_guild_member_kick (string _data)
    {
        SMemberKick data = JsonTools.FromJson<SMemberKick>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        if(Socket_GuildMemberKick!=null)
          Socket_GuildMemberKick(data);
    }
    
    private void com_guild_job (string _data)
    {
        SGuildJob data = JsonTools.FromJson<SGuildJob>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }

        if(Socket_GuildJob!=null)
          Socket_GuildJob(data);
    }
    
    private void com_guild_leave (string _data)
    {
        SLeave data = JsonTools.FromJson<SLeave>(_data);

        if (!data.IsSucceed)
        {
            data.err.ShowError();
        }
        
        // As with applying, only IsSucceed reaches the listener.
        if(Socket_GuildLeave!=null)
          Socket_GuildLeave(data.IsSucceed);
    }
    
#endregion
}
