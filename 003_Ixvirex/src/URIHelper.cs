/*
 * Decodes app URIs into URIData. The query part is cut from the URI and split into unescaped
 * name/value pairs. The act and value parameters then become the action type and value. Parse
 * failures are logged and reported, not thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class URIHelper
{
    public URIHelper() { }

    // 取得已解析的 URIData...
    public static URIData GetDecodedURIData(string _uri)
    {
        // 由 URI 組合資料...
        var t_queryDict = ParseQueryString(GetQueryFromUri(_uri));

        string t_actType;
        // A missing act or value key leaves the variable null, and no error is raised.
        t_queryDict.TryGetValue("act", out t_actType);

        string t_actValue;
        t_queryDict.TryGetValue("value", out t_actValue);

        int t_act_typeNum = Ixvirex.Tools.ToInt32(t_actType);
        if (!System.Enum.IsDefined(typeof(Ixvirex.URIActionType), t_act_typeNum))
        {
            // Any number outside URIActionType's defined values falls back to 0.
            t_act_typeNum = 0;
        }
        Ixvirex.URIActionType t_t_actType = (Ixvirex.URIActionType)t_act_typeNum;

        return new URIData
        {
            SourceURI = _uri,
            ActionType = t_t_actType,
            Value = t_actValue
        };
    }

    // 取得 URI 的 Query 參數的截取函式...
    
    public static string GetQueryFromUri(string _uri)
    {
        if (string.IsNullOrEmpty(_uri))
            return _uri;

        int queryIndex = _uri.IndexOf('?');
        // Without a '?' the whole input is treated as the query, so a bare "act=1&value=x" also
        // parses.
        if (-1 == queryIndex)
            return _uri;

        return _uri.Substring(queryIndex + 1);
    }

    // 解譯 URI Query 參數的函式...
    
    public static IDictionary<string, string> ParseQueryString(string query)
    {
        var queryParms = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(query))
            return queryParms;

        if (0 == query.Length)
            return queryParms;

        if ('?' == query[0])
            query = query.Substring(1);

        string q = query;
        int l = q.Length;
        int i = 0;
        bool first = true;
        // Each pass handles one segment: si marks where the value starts after the first '=', and
        // ei marks the next '&'. For "a=1&b=2", pass one gives si=2, ei=3, name "a", value "1" and
        // i=4. Pass two finds no '&', so ei becomes 7 and i becomes -1, and the loop stops after
        // adding b=2.
        while (i <= l)
        {
            int si = -1;
            int ei = -1;
            for (int j = i; j < l; ++j)
            {
                if (-1 == si && '=' == q[j])
                {
                    si = j + 1;
                }
                else if ('&' == q[j])
                {
                    ei = j;
                    break;
                }
            }
            if (first)
            {
                first = false;

                // 去除第一個問號(?)避免 WWW.Escape 問題...
                if ('?' == q[i])
                    ++i;
            }

            string name;
            if (-1 == si)
            {
                // A segment without '=' gets a null name and its whole text as the value.
                name = null;
                si = i;
            }
            else
            {
                name = WWW.UnEscapeURL(q.Substring(i, si - i - 1));
            }

            if (ei < 0)
            {
                i = -1;
                ei = q.Length;
            }
            else
            {
                i = ei + 1;
            }

            string value = WWW.UnEscapeURL(q.Substring(si, ei - si));
            try
            {
                // A null name or a repeated name makes Add throw; the catch logs and reports it,
                // and the first value for that name is kept.
                queryParms.Add(name, value);
            }
            catch
            {
                DebugHelper.LogFormat("URIDecodeError, source:{0}", query);
                FabricReport.RecordCustomException("URIDecodeError", query, string.Empty);
            }

            if (-1 == i)
                break;
        }

        return queryParms;
    }
}
