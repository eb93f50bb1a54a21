// Stand-in for the teaching platform's web API: its in-memory data, seeded from a JSON file
// (PlatformData.json: users with passwords and login data, majors, tags, app versions, BOS keys),
// and the bearer tokens issued at login. Handlers run one at a time under a lock on the Store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public class Store
    {
        readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();

        public JObject Root { get; private set; }

        public static Store Load(string file)
        {
            return new Store { Root = JObject.Parse(File.ReadAllText(file)) };
        }

        /// <summary>The named collection, created empty when the seed has none.</summary>
        public JArray List(string name)
        {
            return (JArray)(Root[name] ?? (Root[name] = new JArray()));
        }

        /// <summary>Adds item to the collection under the next free Id and returns that Id.</summary>
        public int Add(string name, JObject item)
        {
            JArray list = List(name);
            int id = list.Count == 0 ? 1 : list.Max(i => (int)i["Id"]) + 1;
            item["Id"] = id;
            list.Add(item);
            return id;
        }

        public string IssueToken(JObject user)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            return token;
        }

        /// <summary>The user of an "Authorization: Bearer token" header, or null.</summary>
        public JObject UserOfToken(string authorization)
        {
            const string scheme = "Bearer ";
            if (authorization == null || !authorization.StartsWith(scheme, StringComparison.OrdinalIgnoreCase))
                return null;
            tokens.TryGetValue(authorization.Substring(scheme.Length), out JObject user);
            return user;
        }
    }
}
