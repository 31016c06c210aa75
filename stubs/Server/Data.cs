// Stands in for the app's backend: its data, one JSON file per collection in the data folder, loaded on start and saved on each write.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelriZo.Server
{
    /// <summary>
    /// A collection kept in one JSON file of the data folder.
    /// </summary>
    public class Collection<T> : Dictionary<string, T>
    {
        private readonly string file;

        public Collection(string folder, string name)
        {
            file = Path.Combine(folder, name + ".json");
            if (File.Exists(file))
            {
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, T>>(File.ReadAllText(file), Data.JsonSettings))
                {
                    this[pair.Key] = pair.Value;
                }
            }
        }

        public void Save()
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }

    /// <summary>
    /// An account, created on its first sign-in.
    /// </summary>
    public class User
    {
        public string Id { get; set; }

        public string Email { get; set; }

        public long Timestamp { get; set; }

        public int DisclaimerVersion { get; set; }

        public int PrivacyVersion { get; set; }

        public int TermsVersion { get; set; }

        /// <summary>
        /// Set only by a purchase the store reports paid.
        /// </summary>
        public string SubscriptionProductId { get; set; }

        /// <summary>
        /// Unix seconds; 0 when the user never bought a subscription.
        /// </summary>
        public long SubscriptionExpirationDate { get; set; }

        public string RegisteredSponsorId { get; set; }

        public string RegisteredAgentId { get; set; }

        public JObject Profile { get; set; }

        /// <summary>
        /// The last encryption keys the app stored (encryption/set, fixrsa, reset).
        /// </summary>
        public JObject Keys { get; set; }

        public JObject PreKey { get; set; }
    }

    public class Data
    {
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        private long lastStamp;

        public Data(string folder)
        {
            Folder = folder;
            Users = new Collection<User>(folder, "users");
            RefreshTokens = new Collection<string>(folder, "refresh-tokens");
            Records = new[] { "information", "attachments", "sponsors", "agents" }.ToDictionary(name => name, name => new Collection<JObject>(folder, name));
            Admins = new Collection<List<string>>(folder, "admins");
            Bundles = new Collection<JObject>(folder, "license-bundles");
            AppLicenses = new Collection<JObject>(folder, "app-licenses");
            lastStamp = Records.Values.SelectMany(c => c.Values).Select(r => (long?)r["Timestamp"] ?? 0).DefaultIfEmpty().Max();
        }

        public string Folder { get; }

        public Collection<User> Users { get; }

        /// <summary>
        /// Refresh token to the id of its user; a revoked token is removed.
        /// </summary>
        public Collection<string> RefreshTokens { get; }

        /// <summary>
        /// information, attachments, sponsors and agents, each by record id, deleted ones kept as
        /// tombstones.
        /// </summary>
        public Dictionary<string, Collection<JObject>> Records { get; }

        public Collection<JObject> Sponsors => Records["sponsors"];

        public Collection<JObject> Agents => Records["agents"];

        public Collection<JObject> Attachments => Records["attachments"];

        /// <summary>
        /// Sponsor or agent id to the ids of its admin users.
        /// </summary>
        public Collection<List<string>> Admins { get; }

        /// <summary>
        /// Licence bundles by id, each naming its sponsor or agent in OwnerId.
        /// </summary>
        public Collection<JObject> Bundles { get; }

        /// <summary>
        /// App licences reserved by registration session id: OwnerId, and UserId once a user is
        /// registered with it.
        /// </summary>
        public Collection<JObject> AppLicenses { get; }

        /// <summary>
        /// Unix seconds, rising on every write so that no change shares a stamp with an earlier one.
        /// </summary>
        public long Stamp()
        {
            lastStamp = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), lastStamp + 1);
            return lastStamp;
        }

        public static bool IsDeleted(JObject record) => (bool?)record["IsDeleted"] == true;

        public static JObject Find(Collection<JObject> records, string id) =>
            id != null && records.TryGetValue(id, out var record) && !IsDeleted(record) ? record : null;
    }
}
