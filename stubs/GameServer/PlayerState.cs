// Stand-in for the game server's player records (not available): one JSON object per account, in memory, started
// from data/new_player.json and kept (with the guilds) in an optional JSON file so a second start finds the same
// player. The keys are those of get_player_initial_data: user, roles, backpack, mall, mail, ... (see ClientData.PlayerData.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Players
    {
        private readonly string mFile;
        private readonly JsonObject mAll;
        private readonly Dictionary<string, string> mSessions = new Dictionary<string, string>();

        /// <summary>The guilds by id (kept in the same file); change them under Change.</summary>
        public readonly JsonObject Guilds;

        public Players(string _file)
        {
            mFile = _file;
            JsonObject saved = _file != null && File.Exists(_file) ? (JsonObject)JsonNode.Parse(File.ReadAllText(_file)) : new JsonObject();
            mAll = saved["players"] as JsonObject ?? new JsonObject();
            Guilds = saved["guilds"] as JsonObject ?? new JsonObject();
        }

        /// <summary>The account of a device (or a known account name), made from the new-player record the first time.</summary>
        public JsonObject Find(string _account, string _template)
        {
            lock (mAll)
            {
                JsonObject player = mAll[_account] as JsonObject;
                if (player == null)
                {
                    player = (JsonObject)JsonNode.Parse(_template);
                    JsonObject user = (JsonObject)player["user"];
                    string userId = (mAll.Select(kv => int.TryParse((string)kv.Value["user"]["userid"], out int n) ? n : 1000000000).DefaultIfEmpty(1000000000).Max() + 1).ToString(); // ten digits, as the add-friend dialog takes them; not reused after a delete
                    user["userid"] = userId;
                    user["fuid"] = userId;
                    mAll[_account] = player;
                    Save();
                }
                return player;
            }
        }

        public void Delete(string _account)
        {
            lock (mAll)
            {
                mAll.Remove(_account);
                Save();
            }
        }

        public JsonObject ByFuid(string _fuid)
        {
            lock (mAll)
            {
                foreach (var kv in mAll)
                    if ((string)kv.Value["user"]["fuid"] == _fuid) return (JsonObject)kv.Value;
                return null;
            }
        }

        public JsonObject ByName(string _name)
        {
            lock (mAll)
            {
                foreach (var kv in mAll)
                    if ((string)kv.Value["user"]["name"] == _name && _name.Length > 0) return (JsonObject)kv.Value;
                return null;
            }
        }

        public JsonObject[] All()
        {
            lock (mAll) return mAll.Select(kv => (JsonObject)kv.Value).ToArray();
        }

        public string NewSession(string _account)
        {
            string key = Guid.NewGuid().ToString("N");
            lock (mSessions) mSessions[key] = _account;
            return key;
        }

        public string AccountOfSession(string _key)
        {
            string account;
            lock (mSessions) return mSessions.TryGetValue(_key ?? string.Empty, out account) ? account : null;
        }

        public void SetMugshot(string _account, string _url)
        {
            lock (mAll)
            {
                JsonObject user = (JsonObject)mAll[_account]["user"];
                user["mugshot"] = new JsonObject { ["customized"] = 1, ["url"] = _url };
                Save();
            }
        }

        /// <summary>Writes every player to the state file, when there is one (call with the lock held or after a change).</summary>
        public void Save()
        {
            if (mFile == null) return;
            lock (mAll) File.WriteAllText(mFile, new JsonObject { ["players"] = mAll.DeepClone(), ["guilds"] = Guilds.DeepClone() }.ToJsonString());
        }

        /// <summary>Runs a change on a player under the lock and keeps it.</summary>
        public T Change<T>(JsonObject _player, Func<JsonObject, T> _change)
        {
            lock (mAll)
            {
                T result = _change(_player);
                Save();
                return result;
            }
        }
    }
}
