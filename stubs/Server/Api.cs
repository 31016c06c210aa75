// Stands in for the app's backend: the REST API under /api, each answer computed from what was sent and stored.
using System.Globalization;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelriZo.Server
{
    public class Api
    {
        private const int InsuredPro = 4;
        private const double NearbyKm = 50;

        private readonly Data data;
        private readonly IConfiguration settings;
        private readonly List<JObject> places;

        public Api(Data data, IConfiguration settings)
        {
            this.data = data;
            this.settings = settings;
            places = JsonConvert.DeserializeObject<List<JObject>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "places.json")));
        }

        public void Map(WebApplication app)
        {
            app.MapGet("/api/config/{platform}/{version}", (HttpRequest request) =>
            {
                var origin = $"{request.Scheme}://{request.Host}";
                return Json(new
                {
                    ApiUrl = origin + "/api",
                    MyUrl = origin,
                    Environment = app.Environment.EnvironmentName.ToLowerInvariant(),
                    Auth0Domain = origin,
                    Auth0ClientId = SignIn.ClientId,
                    BearTokenAudience = settings["BearTokenAudience"] ?? "melrizo-api",
                    DisclaimerVersion = settings.GetValue("DisclaimerVersion", 1),
                    PrivacyVersion = settings.GetValue("PrivacyVersion", 1),
                    TermsVersion = settings.GetValue("TermsVersion", 1),
                    IdentityUrl = origin
                });
            });

            app.MapGet("/public/{file}", (string file) => Shipped("public", Path.GetFileName(file), "application/pdf"));
            app.MapGet("/api/places/photos", (HttpRequest request) => Shipped("places", Path.GetFileName((string)request.Query["reference"] ?? "") + ".png", "image/png"));

            MapUsers(app);
            MapEncryption(app);
            MapRecords(app);
            MapSponsorsAndAgents(app);
            MapPlaces(app);
            MapPurchases(app);
        }

        #region Users

        private void MapUsers(WebApplication app)
        {
            app.MapGet("/api/users/current", (HttpContext context) => Json(UserFull(Me(context))));

            app.MapPut("/api/users/current/acknowledge", async (HttpContext context) =>
            {
                var user = Me(context);
                var body = await Body(context.Request);
                user.DisclaimerVersion = (int?)body["DisclaimerVersion"] ?? user.DisclaimerVersion;
                user.PrivacyVersion = (int?)body["PrivacyVersion"] ?? user.PrivacyVersion;
                user.TermsVersion = (int?)body["TermsVersion"] ?? user.TermsVersion;
                return SaveUser(user);
            });

            app.MapGet("/api/users", (HttpContext context) =>
            {
                string email = context.Request.Query["email"];
                return Json(data.Users.Values
                    .Where(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Select(u => new { u.Id, Name = NameOf(u), u.Email, Identities = new[] { new { Provider = "email" } } }));
            });

            app.MapGet("/api/users/{id}/profile", (HttpContext context, string id) =>
            {
                var user = Me(context);
                return id != user.Id ? Results.StatusCode(403) : Json(user.Profile ?? new JObject { ["Email"] = user.Email });
            });

            app.MapPut("/api/users/{id}/profile", async (HttpContext context, string id) =>
            {
                var user = Me(context);
                if (id != user.Id)
                {
                    return Results.StatusCode(403);
                }

                user.Profile = await Body(context.Request);
                SaveUser(user);
                return Json(user.Profile);
            });

            // Registers a user with a sponsor (or agent) through the app licence reserved for the
            // registration session.
            app.MapPut("/api/users/{id}/register", async (HttpContext context, string id) =>
            {
                var body = await Body(context.Request);
                var ownerId = (string)body["SponsorId"] ?? (string)body["AgentId"];
                var licenseId = (string)body["AppLicenseId"];
                if (!data.Users.TryGetValue(id, out var user))
                {
                    return Json(new { Successful = false, ErrorMessage = "No user has this id." });
                }

                if (ownerId == null || licenseId == null || !data.AppLicenses.TryGetValue(licenseId, out var license) || (string)license["OwnerId"] != ownerId)
                {
                    return Json(new { Successful = false, ErrorMessage = "No app licence is reserved for this registration." });
                }

                if ((string)license["UserId"] != null && (string)license["UserId"] != id)
                {
                    return Json(new { Successful = false, ErrorMessage = "The app licence of this registration is already used." });
                }

                license["UserId"] = id;
                data.AppLicenses.Save();
                if (ownerId.StartsWith("agent-"))
                {
                    user.RegisteredAgentId = ownerId;
                }
                else
                {
                    user.RegisteredSponsorId = ownerId;
                }

                SaveUser(user);
                return Json(new { Successful = true, ErrorMessage = (string)null });
            });
        }

        /// <summary>
        /// The app is enabled only while a subscription bought through the store runs.
        /// </summary>
        private object UserFull(User user)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var days = user.SubscriptionExpirationDate > now ? (int)Math.Ceiling((user.SubscriptionExpirationDate - now) / 86400.0) : 0;
            var roles = (settings[$"Roles:{user.Email}"] ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();
            if (AdministeredSponsor(user) != null)
            {
                roles.Add("sponsor-admin");
            }

            return new
            {
                Picture = (string)null,
                Identities = new[] { new { Provider = "email" } },
                SubscriptionType = days > 0 ? InsuredPro : 0,
                AuthProvider = "email",
                Features = new { AppEnabled = days > 0, CanPrint = days > 0 },
                // No trial is granted: only a purchase the store reports paid gives a subscription.
                IsTrial = false,
                RegisteredAgent = Data.Find(data.Agents, user.RegisteredAgentId),
                RegisteredSponsor = Data.Find(data.Sponsors, SponsorOf(user)),
                Roles = roles,
                SubscriptionDaysRemaining = days,
                user.SubscriptionExpirationDate,
                user.DisclaimerVersion,
                user.PrivacyVersion,
                user.TermsVersion,
                FirstName = (string)user.Profile?["Name"],
                user.Email,
                user.Id,
                user.Timestamp,
                OwnerKey = user.Id,
                IsDeleted = false
            };
        }

        /// <summary>
        /// The sponsor the user is registered with, else the first one the user administers.
        /// </summary>
        private string SponsorOf(User user) => user.RegisteredSponsorId ?? AdministeredSponsor(user);

        private string AdministeredSponsor(User user) =>
            data.Admins.Where(a => a.Value.Contains(user.Id) && Data.Find(data.Sponsors, a.Key) != null).Select(a => a.Key).FirstOrDefault();

        private static string NameOf(User user) => (string)user.Profile?["Name"] ?? user.Email;

        private IResult SaveUser(User user)
        {
            user.Timestamp = data.Stamp();
            data.Users.Save();
            return Json(UserFull(user));
        }

        #endregion

        #region Encryption

        private void MapEncryption(WebApplication app)
        {
            app.MapGet("/api/encryption/keys", (HttpContext context) =>
            {
                var keys = Me(context).Keys;
                return keys == null ? Results.NotFound() : Json(KeysOf(keys));
            });

            app.MapGet("/api/encryption/recovery", (HttpContext context) =>
            {
                var keys = Me(context).Keys;
                return keys == null
                    ? Results.NotFound()
                    : Json(new { RecoverySymmetricDataKey = keys["SymmetricDataRecoveryKey"], RecoveryQuestion = keys["RecoveryQuestion"], RsaPrivateKey = keys["RsaPrivateKey"] });
            });

            // A key and IV issued to the user ahead of setup, kept until the user has keys.
            app.MapGet("/api/encryption/prekey", (HttpContext context) =>
            {
                var user = Me(context);
                if (user.PreKey == null)
                {
                    user.PreKey = new JObject { ["Key"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)), ["IV"] = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) };
                    SaveUser(user);
                }

                return Json(user.PreKey);
            });

            app.MapPut("/api/encryption/set", async (HttpContext context) =>
            {
                var user = Me(context);
                user.Keys = await Body(context.Request);
                SaveUser(user);
                return Json(KeysOf(user.Keys));
            });

            app.MapPut("/api/encryption/fixrsa", async (HttpContext context) =>
            {
                var user = Me(context);
                if (user.Keys == null)
                {
                    return Results.NotFound();
                }

                var body = await Body(context.Request);
                user.Keys["RsaPrivateKey"] = body["RsaPrivateKey"];
                user.Keys["RsaPublicKey"] = body["RsaPublicKey"];
                SaveUser(user);
                return Json(KeysOf(user.Keys));
            });

            // The new wrapped data key is taken only when it is signed with the user's RSA key.
            app.MapPut("/api/encryption/reset", async (HttpContext context) =>
            {
                var user = Me(context);
                if (user.Keys == null)
                {
                    return Results.NotFound();
                }

                var body = await Body(context.Request);
                var dataKey = (string)body["SymmetricDataKey"];
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString((string)user.Keys["RsaPublicKey"]);
                    if (dataKey == null || !rsa.VerifyData(Convert.FromBase64String(dataKey), Convert.FromBase64String((string)body["SymmetricDataKeySignature"] ?? ""), HashAlgorithmName.SHA512, RSASignaturePadding.Pkcs1))
                    {
                        return Results.StatusCode(403);
                    }
                }

                user.Keys["SymmetricDataKey"] = dataKey;
                user.Keys["SecurityPassCodeVerification"] = (string)body["SecurityPassCodeVerification"] ?? dataKey;
                SaveUser(user);
                return Json(KeysOf(user.Keys));
            });
        }

        private static object KeysOf(JObject keys) =>
            new { SymmetricDataKey = keys["SymmetricDataKey"], SymmetricDataIV = keys["SymmetricDataIV"], RsaPrivateKey = keys["RsaPrivateKey"], RsaPublicKey = keys["RsaPublicKey"] };

        #endregion

        #region Records, blobs and changes

        private void MapRecords(WebApplication app)
        {
            foreach (var name in data.Records.Keys)
            {
                var records = data.Records[name];
                // Sponsors and agents own themselves; the rest belong to the user who sends them.
                var ownsItself = name == "sponsors" || name == "agents";

                app.MapGet($"/api/{name}", (HttpContext context) =>
                {
                    var user = Me(context);
                    string search = context.Request.Query["searchText"];
                    return Json(records.Values.Where(r => !Data.IsDeleted(r)
                        && (ownsItself || (string)r["OwnerKey"] == user.Id)
                        && (Contains(r, "Name", search) || Contains(r, "Address", search))));
                });

                app.MapGet($"/api/{name}/{{id}}", (HttpContext context, string id) =>
                {
                    var record = Data.Find(records, id);
                    string owner = context.Request.Query["ownerKey"];
                    owner = owner ?? (ownsItself ? null : Me(context).Id);
                    return record == null || (owner != null && (string)record["OwnerKey"] != owner) ? Results.NotFound() : Json(record);
                });

                // Create and update alike; IsDeleted:true keeps the record as a tombstone.
                Func<HttpContext, Task<IResult>> save = async context =>
                {
                    var record = await Body(context.Request);
                    var id = (string)record["Id"];
                    if (string.IsNullOrEmpty(id))
                    {
                        return Results.BadRequest("Id is missing.");
                    }

                    record.Remove("IsNew");
                    if (string.IsNullOrEmpty((string)record["OwnerKey"]))
                    {
                        record["OwnerKey"] = ownsItself ? id : Me(context).Id;
                    }

                    record["Timestamp"] = data.Stamp();
                    records[id] = record;
                    records.Save();
                    return Json(record);
                };
                app.MapPost($"/api/{name}", save);
                app.MapPut($"/api/{name}", save);

                app.MapDelete($"/api/{name}/{{id}}", (string id) =>
                {
                    var record = Data.Find(records, id);
                    if (record == null)
                    {
                        return Results.NotFound();
                    }

                    record["IsDeleted"] = true;
                    record["Timestamp"] = data.Stamp();
                    records.Save();
                    return Json(new { Count = 1 });
                });
            }

            // Blobs are kept under (owner, file name); the owner is the token's user unless named.
            app.MapPost("/api/attachments/blobs/{owner?}", async (HttpContext context, string owner) =>
            {
                var file = (await context.Request.ReadFormAsync()).Files["attachment"];
                var name = Path.GetFileName(file?.FileName ?? "");
                if (name == "")
                {
                    return Results.BadRequest("No attachment part with a file name.");
                }

                var folder = Path.Combine(data.Folder, "blobs", Path.GetFileName(owner ?? Me(context).Id));
                Directory.CreateDirectory(folder);
                using (var stream = File.Create(Path.Combine(folder, name)))
                {
                    await file.CopyToAsync(stream);
                }

                return Json(new { FileName = name, ErrorMessage = (string)null });
            });

            // The blob of an attachment is the file its record names.
            app.MapGet("/api/attachments/blobs/{id}", (HttpContext context, string id) =>
            {
                string owner = context.Request.Query["ownerId"];
                owner = string.IsNullOrEmpty(owner) ? Me(context).Id : owner;
                var record = Data.Find(data.Attachments, id);
                var path = record == null || (string)record["OwnerKey"] != owner
                    ? null
                    : Path.Combine(data.Folder, "blobs", Path.GetFileName(owner), Path.GetFileName((string)record["Filename"] ?? ""));
                return path != null && File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path), "application/octet-stream") : Results.NotFound();
            });

            // Attachments of the user and of the user's sponsor count against lastSyncTimestamp;
            // the registered agent and what it owns against lastSyncAgentTimestamp.
            app.MapGet("/api/changes", (HttpContext context) =>
            {
                var user = Me(context);
                long.TryParse(context.Request.Query["lastSyncTimestamp"], out var last);
                long.TryParse(context.Request.Query["lastSyncAgentTimestamp"], out var lastAgent);
                var sponsorId = SponsorOf(user);
                var agentId = user.RegisteredAgentId;
                var changed = data.Attachments.Values
                    .Where(r => (string)r["OwnerKey"] == user.Id || (sponsorId != null && (string)r["OwnerKey"] == sponsorId)
                        ? (long)r["Timestamp"] > last
                        : agentId != null && (string)r["OwnerKey"] == agentId && (long)r["Timestamp"] > lastAgent)
                    .Concat(data.Agents.Values.Where(r => agentId != null && (string)r["Id"] == agentId && (long)r["Timestamp"] > lastAgent));
                return Json(changed.Select(r => new { Id = (string)r["Id"], Timestamp = (long)r["Timestamp"], OwnerKey = (string)r["OwnerKey"], IsDeleted = Data.IsDeleted(r) }));
            });
        }

        #endregion

        #region Sponsors and agents: admins, licence bundles, app licences

        private void MapSponsorsAndAgents(WebApplication app)
        {
            foreach (var kind in new[] { "sponsors", "agents" })
            {
                var owners = data.Records[kind];

                app.MapGet($"/api/{kind}/{{id}}/admins", (string id) =>
                    Data.Find(owners, id) == null
                        ? Results.NotFound()
                        : Json(data.Admins.GetValueOrDefault(id, new List<string>()).Where(data.Users.ContainsKey).Select(userId => AdminUser(id, data.Users[userId]))));

                app.MapPost($"/api/{kind}/{{id}}/admins", async (HttpContext context, string id) =>
                {
                    var userId = (string)(await Body(context.Request))["UserId"];
                    if (Data.Find(owners, id) == null || userId == null || !data.Users.TryGetValue(userId, out var user))
                    {
                        return Results.NotFound();
                    }

                    var admins = data.Admins.GetValueOrDefault(id, new List<string>());
                    if (!admins.Contains(userId))
                    {
                        admins.Add(userId);
                    }

                    data.Admins[id] = admins;
                    data.Admins.Save();
                    return Json(AdminUser(id, user));
                });

                app.MapDelete($"/api/{kind}/{{id}}/admins/{{userId}}", (string id, string userId) =>
                {
                    if (!data.Admins.TryGetValue(id, out var admins) || !admins.Remove(userId))
                    {
                        return Results.NotFound();
                    }

                    data.Admins.Save();
                    return Json(new { Count = 1 });
                });

                app.MapGet($"/api/{kind}/{{id}}/licenses", (string id) =>
                    Data.Find(owners, id) == null ? Results.NotFound() : Json(data.Bundles.Values.Where(b => (string)b["OwnerId"] == id)));

                app.MapPost($"/api/{kind}/{{id}}/licenses", async (HttpContext context, string id) =>
                {
                    if (Data.Find(owners, id) == null)
                    {
                        return Results.NotFound();
                    }

                    var user = Me(context);
                    var bundle = new JObject
                    {
                        ["Id"] = "license-" + Guid.NewGuid().ToString("N"),
                        ["OwnerId"] = id,
                        ["AddedDateTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                        ["AddedByUser"] = NameOf(user),
                        ["AddedByUserEmail"] = user.Email
                    };
                    return SaveBundle(bundle, await Body(context.Request), user);
                });

                app.MapPut($"/api/{kind}/{{id}}/licenses", async (HttpContext context, string id) =>
                {
                    var body = await Body(context.Request);
                    var bundle = data.Bundles.GetValueOrDefault((string)body["Id"] ?? "");
                    return bundle == null || (string)bundle["OwnerId"] != id ? Results.NotFound() : SaveBundle(bundle, body, Me(context));
                });

                // Reserves one licence of the bundles for a registration session; the same
                // session keeps the licence it has.
                app.MapPost($"/api/{kind}/{{id}}/applicense/{{sessionId}}", (string id, string sessionId) =>
                {
                    if (Data.Find(owners, id) == null)
                    {
                        return Results.NotFound();
                    }

                    if (data.AppLicenses.TryGetValue(sessionId, out var held))
                    {
                        return (string)held["OwnerId"] == id ? Json(new { id = sessionId }) : Json(new { error = "The session holds a licence of another owner." }, 409);
                    }

                    var bought = data.Bundles.Values.Where(b => (string)b["OwnerId"] == id).Sum(b => (int?)b["Quantity"] ?? 0);
                    var taken = data.AppLicenses.Values.Count(l => (string)l["OwnerId"] == id);
                    if (taken >= bought)
                    {
                        return Json(new { error = $"All {bought} licences of the bundles are taken." }, 409);
                    }

                    data.AppLicenses[sessionId] = new JObject { ["OwnerId"] = id, ["UserId"] = null, ["Timestamp"] = data.Stamp() };
                    data.AppLicenses.Save();
                    return Json(new { id = sessionId });
                });
            }
        }

        private static object AdminUser(string ownerId, User user) => new { user.Id, OwnerKey = ownerId, Name = NameOf(user), user.Email };

        private IResult SaveBundle(JObject bundle, JObject body, User user)
        {
            bundle["Quantity"] = (int?)body["Quantity"] ?? 0;
            bundle["Comment"] = body["Comment"];
            bundle["ModifiedDateTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            bundle["ModifiedByUser"] = NameOf(user);
            bundle["ModifiedByUserEmail"] = user.Email;
            data.Bundles[(string)bundle["Id"]] = bundle;
            data.Bundles.Save();
            return Json(bundle);
        }

        #endregion

        #region Places

        /// <summary>
        /// Places whose name holds the given name, within reach of a position (nearest first) or
        /// at an address holding the given text; IsRegistered when a sponsor was made from one.
        /// </summary>
        private void MapPlaces(WebApplication app)
        {
            app.MapGet("/api/places", (HttpRequest request) =>
            {
                var found = places.Where(p => Contains(p, "Name", request.Query["name"]));
                if (Number(request.Query["latitude"], out var latitude) && Number(request.Query["longitude"], out var longitude))
                {
                    found = found.Select(p => (Place: p, Km: Km(latitude, longitude, (double)p["Latitude"], (double)p["Longitude"])))
                        .Where(p => p.Km <= NearbyKm).OrderBy(p => p.Km).Select(p => p.Place);
                }
                else
                {
                    found = found.Where(p => Contains(p, "Vicinity", request.Query["address"]));
                }

                return Json(found.Select(p =>
                {
                    var result = (JObject)p.DeepClone();
                    result["IsRegistered"] = data.Sponsors.Values.Any(s => !Data.IsDeleted(s) && (string)s["GooglePlaceId"] == (string)p["Id"]);
                    return result;
                }));
            });
        }

        /// <summary>
        /// Numbers are read with a decimal point; a decimal comma is read as a point too.
        /// </summary>
        private static bool Number(string text, out double value) =>
            double.TryParse(text?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        private static double Km(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
                + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a));
        }

        #endregion

        #region Purchases

        /// <summary>
        /// Each purchase is checked with the store; only a receipt the store reports paid records
        /// a subscription, with the store's expiry, on the user.
        /// </summary>
        private void MapPurchases(WebApplication app)
        {
            app.MapPost("/api/googleplay/verify", async (HttpRequest request) =>
            {
                var receipt = StoreReceipts.Check(await new StreamReader(request.Body).ReadToEndAsync(), null);
                return receipt == null ? Unpaid() : Json(new { PurchaseToken = receipt.Token, receipt.ProductId, ExpirationDate = receipt.Expires.ToUnixTimeMilliseconds() });
            });

            foreach (var action in new[] { "completed", "refresh" })
            {
                app.MapPost($"/api/googleplay/{action}", async (HttpContext context) =>
                {
                    var purchase = await Body(context.Request);
                    return Subscribe(Me(context), StoreReceipts.Check((string)purchase["PurchaseToken"], (string)purchase["ProductId"]));
                });
            }

            app.MapPost("/api/appstore/verify", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var signedData = (string)body["SignedData"];
                var receipt = StoreReceipts.Check(signedData, (string)body["ProductId"]);
                return receipt == null
                    ? Unpaid()
                    : Json(new { TransactionId = receipt.Token, OriginalTransactionId = receipt.Token, ReceiptData = signedData, IsExpired = receipt.Expires <= DateTimeOffset.UtcNow });
            });

            app.MapPost("/api/appstore/completed", async (HttpContext context) =>
            {
                var purchase = await Body(context.Request);
                return Subscribe(Me(context), StoreReceipts.Check((string)purchase["ReceiptData"], (string)purchase["ProductId"]));
            });

            // The product of the user's running subscription, as plain text.
            app.MapGet("/api/appstore/refresh", (HttpContext context) =>
            {
                var user = Me(context);
                return user.SubscriptionExpirationDate > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? Results.Text(user.SubscriptionProductId) : Results.NotFound();
            });
        }

        private IResult Subscribe(User user, Receipt receipt)
        {
            if (receipt == null)
            {
                return Unpaid();
            }

            user.SubscriptionProductId = receipt.ProductId;
            user.SubscriptionExpirationDate = receipt.Expires.ToUnixTimeSeconds();
            return SaveUser(user);
        }

        private static IResult Unpaid() => Json(new { error = "The store reports no payment for this receipt." }, 403);

        #endregion

        private static User Me(HttpContext context) => (User)context.Items[nameof(User)];

        private static IResult Json(object value, int status = 200) =>
            Results.Content(JsonConvert.SerializeObject(value), "application/json", null, status);

        private static async Task<JObject> Body(HttpRequest request) =>
            JsonConvert.DeserializeObject<JObject>(await new StreamReader(request.Body).ReadToEndAsync(), Data.JsonSettings) ?? new JObject();

        private static bool Contains(JObject record, string field, string text) =>
            string.IsNullOrEmpty(text) || ((string)record[field] ?? "").Contains(text.Trim(), StringComparison.OrdinalIgnoreCase);

        private static IResult Shipped(string folder, string file, string contentType)
        {
            var path = Path.Combine(AppContext.BaseDirectory, folder, file);
            return file != "" && File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path), contentType) : Results.NotFound();
        }
    }
}
