// Stand-in for the program's own backend (the sign-in and game server that CymasphereServer talks
// to, and the hosts of the updater manifest, the instruments and the articles): answers on the
// loopback interface, through the runtime's HttpListener, the endpoints that the program calls, in
// its {type, data} envelope, from state kept in memory, and serves the files that it was given. It
// never makes an account pro or starts a trial; only a test's own call (SetAccountStatusByTest)
// changes an account's status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welnotra.Server
{
    public class ReceivedRequest
    {
        public string Method { get; }
        public string Path { get; }
        public string Body { get; }

        public ReceivedRequest(string method, string path, string body)
        {
            Method = method;
            Path = path;
            Body = body;
        }

        public override string ToString() => $"{Method} {Path}";
    }

    public class BackendServer : IDisposable
    {
        // The code reads its own constant Unauthorized = 500 as the answer to a missing or stale token.
        private const int Unauthorized = 500;
        private const int VibeCount = 5;

        private class Account
        {
            public string Id, Email, Username, Name, Description = "", Socials = "";
            public byte[] Salt, Hash;
            public List<int> Tutorials = new List<int>();
            public string Db, DbSyncDevice;
            public JToken DbSyncTime;
            public string SubscriptionStatus = "inactive", TrialStatus = "not-started";
            public int? SubscriptionEnd;
            public readonly Dictionary<string, int> Vibes = new Dictionary<string, int>();
            public readonly HashSet<string> Subscriptions = new HashSet<string>();
        }

        private class SharedItem
        {
            public string Id, OwnerId, Title, Description, Data;
            public DateTime Date;
            public int DataType;
            public bool Public;
            public List<string> TagIds = new List<string>();
            public readonly List<string> Versions = new List<string>();
        }

        private class Reply
        {
            public int Status = 200;
            public string ContentType = "application/json";
            public byte[] Body;
        }

        private readonly object _lock = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Account> _accounts = new List<Account>();
        private readonly Dictionary<string, Account> _tokens = new Dictionary<string, Account>();
        private readonly List<SharedItem> _shared = new List<SharedItem>();
        private readonly Dictionary<string, string> _tags = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly List<string> _logs = new List<string>();
        private readonly List<string> _mails = new List<string>();
        private readonly List<ReceivedRequest> _received = new List<ReceivedRequest>();

        public int Port { get; private set; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        /// <summary>Listens on 127.0.0.1 at the port, or at a free one when it is 0.</summary>
        public BackendServer Start(int port = 0)
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }

            Port = port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            _ = Serve();
            return this;
        }

        public void Stop() => _listener.Close();
        public void Dispose() => Stop();

        // Test-side calls: the files it serves, and the account status that only a test may set.

        /// <summary>Serves content at the path, e.g. "manifest3.txt", "instruments.json", "piano.zip", "articles.txt".</summary>
        public void PutFile(string path, byte[] content)
        {
            lock (_lock) _files[path.Trim('/')] = content;
        }

        public void PutFile(string path, string text) => PutFile(path, Encoding.UTF8.GetBytes(text));

        /// <summary>Serves every file under the folder at its relative path.</summary>
        public void PutFolder(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                PutFile(Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '/'), File.ReadAllBytes(file));
        }

        /// <summary>What auth/status answers for this account from now on (a test's own call, never the server's).</summary>
        public void SetAccountStatusByTest(string emailOrUsername, string subscriptionStatus, int? subscriptionEnd, string trialStatus)
        {
            lock (_lock)
            {
                var a = Find(emailOrUsername) ?? throw new ArgumentException("No such account: " + emailOrUsername);
                a.SubscriptionStatus = subscriptionStatus;
                a.SubscriptionEnd = subscriptionEnd;
                a.TrialStatus = trialStatus;
            }
        }

        /// <summary>Accounts are verified on registering, as no mail reaches anyone here; a test may unverify one.</summary>
        public IReadOnlyList<string> Logs
        {
            get { lock (_lock) return _logs.ToList(); }
        }

        /// <summary>Mails the server would have sent, as "kind address".</summary>
        public IReadOnlyList<string> Mails
        {
            get { lock (_lock) return _mails.ToList(); }
        }

        public IReadOnlyList<ReceivedRequest> Received
        {
            get { lock (_lock) return _received.ToList(); }
        }

        // Requests

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                reply = Handle(context.Request);
            }
            catch (Exception e)
            {
                reply = new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(e.ToString()) };
            }

            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body);
                context.Response.Close();
            }
            catch (Exception)
            {
                // A client that goes away mid-request gets no answer.
            }
        }

        private Reply Handle(HttpListenerRequest req)
        {
            var method = req.HttpMethod;
            var path = Uri.UnescapeDataString(req.Url.AbsolutePath).Trim('/');
            var route = method + " " + path;
            var text = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            lock (_lock)
            {
                _received.Add(new ReceivedRequest(method, path, text));

                if (method == "GET" && _files.TryGetValue(path, out var file))
                    return new Reply { ContentType = ContentType(path), Body = file };

                var b = Body(req.ContentType ?? "", text);
                switch (route)
                {
                    case "POST auth/register": return Register(b);
                    case "POST auth/login": return Login(b);
                    case "POST email/sendverification": return Mail("verification", (string)b["emailOrUsername"]);
                    case "POST email/sendresetpassword": return Mail("resetpassword", (string)b["email"]);
                    case "POST logs":
                        _logs.Add(text);
                        return Ok();
                }

                var token = req.Headers["x-access-token"];
                if (token == null || !_tokens.TryGetValue(token, out var me))
                    return Fail("Unauthorized", Unauthorized);

                switch (route)
                {
                    case "POST auth/logout":
                        _tokens.Remove(token);
                        return Ok();
                    case "DELETE auth/delete_account": return DeleteAccount(me);
                    case "GET auth/status":
                        return Ok(new { subscriptionStatus = me.SubscriptionStatus, subscriptionEnd = me.SubscriptionEnd, trialStatus = me.TrialStatus });
                    case "GET user":
                        return Ok(new { username = me.Username, email = me.Email, name = me.Name, description = me.Description, socials = me.Socials, tutorials = me.Tutorials });
                    case "POST user/name":
                        me.Name = (string)b["newName"] ?? me.Name;
                        return Ok();
                    case "POST user/socials":
                        me.Socials = (string)b["socials"] ?? "";
                        return Ok();
                    case "POST user/description":
                        me.Description = (string)b["description"] ?? "";
                        return Ok();
                    case "POST user/tutorials":
                        me.Tutorials = b["tutorials"]?.Values<int>().Distinct().ToList() ?? new List<int>();
                        return Ok();
                    case "POST user/activate_trial": return Fail("Trial could not be started");
                    case "POST iap":
                        // Not verified: the account's status stays as it was.
                        return Ok();
                    case "GET customer-portal-url": return Fail("No billing account for this user");
                    case "POST v3/create-checkout-session": return CheckoutSession((string)b["type"]);
                    case "GET user/db": return Ok(me.Db);
                    case "POST user/db":
                        if ((string)b["db"] == null) return Fail("No database given");
                        me.Db = (string)b["db"];
                        me.DbSyncTime = b["lastSynced"];
                        me.DbSyncDevice = (string)b["device"];
                        return Ok();
                    case "GET user/dbstats": return Ok(new { dbSyncTime = me.DbSyncTime, dbSyncDevice = me.DbSyncDevice });
                    case "GET tags": return Ok(_tags.Select(t => TagDto(t.Key)).ToList());
                    case "POST shared/users": return Users(b);
                    case "GET shared/currentuser": return Ok(new { user = UserDto(me), owned = true, items = Items(me, me) });
                    case "GET shared/subscribed":
                        return Ok(me.Subscriptions.Select(FindItem).Where(s => s != null && Visible(s, me)).Select(ShareDto).ToList());
                    case "GET shared/uploaded": return Ok(Items(me, me));
                    case "POST shared": return Share(me, b);
                    case "POST vibes": return PostVibe(me, b);
                }

                if (method == "GET" && path.StartsWith("shared/user/"))
                {
                    var user = _accounts.FirstOrDefault(a => a.Id == path.Substring("shared/user/".Length));
                    return user == null ? Fail("User not found") : Ok(new { user = UserDto(user), owned = user == me, items = Items(user, me) });
                }

                if (method == "POST" && path.StartsWith("shared/update/"))
                    return UpdateShared(me, path.Substring("shared/update/".Length), b);

                return Fail("Not found", 404);
            }
        }

        private Reply Register(JObject b)
        {
            string email = (string)b["email"], username = (string)b["username"], password = (string)b["password"];
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(username) || string.IsNullOrEmpty(password))
                return Fail("Email, username and password are required");
            if (Find(email) != null) return Fail("Email already registered");
            if (Find(username) != null) return Fail("Username already taken");

            var salt = RandomNumberGenerator.GetBytes(16);
            _accounts.Add(new Account
            {
                Id = NewId(), Email = email.Trim(), Username = username.Trim(), Name = username.Trim(),
                Salt = salt, Hash = HashPassword(password, salt)
            });
            _mails.Add("verification " + email.Trim());
            return Ok();
        }

        private Reply Login(JObject b)
        {
            var a = Find((string)b["emailOrUsername"]);
            var password = (string)b["password"] ?? "";
            if (a == null || !CryptographicOperations.FixedTimeEquals(HashPassword(password, a.Salt), a.Hash))
                return Fail("Invalid email/username or password");

            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            _tokens[token] = a;
            return Ok(token);
        }

        private Reply Mail(string kind, string emailOrUsername)
        {
            var a = Find(emailOrUsername);
            if (a == null) return Fail("User not found");
            _mails.Add(kind + " " + a.Email);
            return Ok();
        }

        private Reply DeleteAccount(Account me)
        {
            _accounts.Remove(me);
            foreach (var t in _tokens.Where(t => t.Value == me).Select(t => t.Key).ToList()) _tokens.Remove(t);
            _shared.RemoveAll(s => s.OwnerId == me.Id);
            return Ok();
        }

        private Reply CheckoutSession(string type)
        {
            if (type != "monthly" && type != "annual" && type != "lifetime") return Fail("Unknown checkout type");
            // Nothing pays the session here: the account stays unpaid.
            return Ok($"{BaseUrl}/checkout/{NewId()}");
        }

        private Reply Users(JObject b)
        {
            var filter = ((string)b["filter"] ?? "").Trim();
            var tagIds = b["tags"]?.Values<string>().ToList() ?? new List<string>();
            var page = Math.Max((int?)b["page"] ?? 1, 1);
            var perPage = Math.Max((int?)b["perPage"] ?? 6, 1);

            var users = _accounts
                .Where(a => filter.Length == 0 ||
                            a.Username.Contains(filter, StringComparison.OrdinalIgnoreCase) ||
                            (a.Name ?? "").Contains(filter, StringComparison.OrdinalIgnoreCase))
                .Where(a => tagIds.All(t => PublicItems(a).Any(s => s.TagIds.Contains(t))))
                .OrderBy(a => a.Username, StringComparer.OrdinalIgnoreCase)
                .Skip((page - 1) * perPage)
                .Take(perPage)
                .Select(UserDto)
                .ToList();
            return Ok(users);
        }

        private Reply Share(Account me, JObject b)
        {
            var data = (string)b["data"];
            var dataType = (int?)b["dataType"];
            if (data == null || dataType == null) return Fail("Shared item needs data and dataType");

            var item = new SharedItem
            {
                Id = NewId(), OwnerId = me.Id, Date = DateTime.UtcNow, Title = (string)b["title"] ?? "",
                Description = (string)b["description"] ?? "", Data = data, DataType = dataType.Value,
                Public = (bool?)b["public"] ?? true, TagIds = TagIds(b["tags"])
            };
            _shared.Add(item);
            return Ok(ShareDto(item));
        }

        /// <summary>The body is the whole ShareDTO; its owner changes what it holds, which is also how an item is taken out of public view.</summary>
        private Reply UpdateShared(Account me, string id, JObject b)
        {
            var item = FindItem(id);
            if (item == null) return Fail("Shared item not found");
            if (item.OwnerId != me.Id) return Fail("Only the owner can update a shared item");

            item.Title = (string)b["title"] ?? item.Title;
            item.Description = (string)b["description"] ?? item.Description;
            item.Data = (string)b["data"] ?? item.Data;
            item.Public = (bool?)b["public"] ?? item.Public;
            if (b["tags"] is JArray) item.TagIds = TagIds(b["tags"]);
            return Ok(ShareDto(item));
        }

        /// <summary>A vibe of -1 (Vibe.None) takes the user's vibe back; subscribed, when sent, (un)subscribes.</summary>
        private Reply PostVibe(Account me, JObject b)
        {
            var item = FindItem((string)b["entryId"]);
            if (item == null || !Visible(item, me)) return Fail("Shared item not found");

            if (b["vibe"] != null && b["vibe"].Type != JTokenType.Null)
            {
                var vibe = (int)b["vibe"];
                if (vibe >= VibeCount) return Fail("Unknown vibe");
                if (vibe < 0) me.Vibes.Remove(item.Id);
                else me.Vibes[item.Id] = vibe;
            }

            if (b["subscribed"] != null && b["subscribed"].Type != JTokenType.Null)
            {
                if ((bool)b["subscribed"]) me.Subscriptions.Add(item.Id);
                else me.Subscriptions.Remove(item.Id);
            }

            return Ok(new
            {
                shared = ShareDto(item),
                vibe = me.Vibes.TryGetValue(item.Id, out var v) ? v : -1,
                subscribed = me.Subscriptions.Contains(item.Id)
            });
        }

        // State helpers

        private Account Find(string emailOrUsername)
        {
            var key = emailOrUsername?.Trim();
            if (string.IsNullOrEmpty(key)) return null;
            return _accounts.FirstOrDefault(a => string.Equals(a.Email, key, StringComparison.OrdinalIgnoreCase) ||
                                                 string.Equals(a.Username, key, StringComparison.OrdinalIgnoreCase));
        }

        private SharedItem FindItem(string id) => _shared.FirstOrDefault(s => s.Id == id);

        private static bool Visible(SharedItem s, Account viewer) => s.Public || s.OwnerId == viewer.Id;

        private IEnumerable<SharedItem> PublicItems(Account a) => _shared.Where(s => s.OwnerId == a.Id && s.Public);

        private List<object> Items(Account owner, Account viewer) =>
            _shared.Where(s => s.OwnerId == owner.Id && Visible(s, viewer)).Select(ShareDto).ToList();

        /// <summary>Tags arrive as ids or as text; new text makes a new tag.</summary>
        private List<string> TagIds(JToken tags)
        {
            var ids = new List<string>();
            foreach (var t in tags?.Children() ?? Enumerable.Empty<JToken>())
            {
                var key = t.Type == JTokenType.Object ? (string)t["_id"] ?? (string)t["value"] : (string)t;
                if (string.IsNullOrWhiteSpace(key)) continue;
                var id = _tags.ContainsKey(key)
                    ? key
                    : _tags.FirstOrDefault(p => string.Equals(p.Value, key.Trim(), StringComparison.OrdinalIgnoreCase)).Key;
                if (id == null) _tags[id = NewId()] = key.Trim();
                if (!ids.Contains(id)) ids.Add(id);
            }

            return ids;
        }

        private int[] VibeCounts(SharedItem s)
        {
            var counts = new int[VibeCount];
            foreach (var a in _accounts)
                if (a.Vibes.TryGetValue(s.Id, out var v))
                    counts[v]++;
            return counts;
        }

        private object TagDto(string id) => new { _id = id, value = _tags[id] };

        private object ShareDto(SharedItem s)
        {
            var vibes = VibeCounts(s);
            return new
            {
                _id = s.Id, owner = s.OwnerId, date = s.Date, title = s.Title, description = s.Description,
                vibes, totalVibes = vibes.Sum(), dataType = s.DataType, data = s.Data, versions = s.Versions,
                tags = s.TagIds.Select(TagDto).ToList(), @public = s.Public
            };
        }

        private object UserDto(Account a)
        {
            var items = PublicItems(a).ToList();
            var vibes = new int[VibeCount];
            foreach (var counts in items.Select(VibeCounts))
                for (var i = 0; i < VibeCount; i++)
                    vibes[i] += counts[i];
            return new
            {
                _id = a.Id, name = a.Name, username = a.Username, totalVibes = vibes.Sum(), vibes,
                tags = items.SelectMany(s => s.TagIds).Distinct().Select(TagDto).ToList(),
                description = a.Description, socials = a.Socials
            };
        }

        private static string NewId() => Guid.NewGuid().ToString("N").Substring(0, 24);

        private static byte[] HashPassword(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);

        // Bodies and envelopes

        /// <summary>JSON bodies, and the url-encoded form that auth/login posts, as one object.</summary>
        private static JObject Body(string type, string text)
        {
            var fields = new JObject();
            if (type.Contains("application/x-www-form-urlencoded"))
            {
                foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split('=', 2);
                    fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }

                return fields;
            }

            try
            {
                using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
                return JToken.ReadFrom(reader) as JObject ?? fields;
            }
            catch (JsonException)
            {
                return fields;
            }
        }

        /// <summary>The envelope ServerResponseDTO: data is a string, holding JSON when it carries an object.</summary>
        private static Reply Ok(object data = null) =>
            Envelope(200, "success", data == null ? "" : data as string ?? JsonConvert.SerializeObject(data));

        /// <summary>The code shows the data of an "error" reply as the message, so user errors come with 200.</summary>
        private static Reply Fail(string message, int status = 200) => Envelope(status, "error", message);

        private static Reply Envelope(int status, string type, string data) => new Reply
        {
            Status = status,
            Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { type, data }))
        };

        private static string ContentType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".json" => "application/json",
            ".txt" => "text/plain; charset=utf-8",
            ".zip" => "application/zip",
            ".png" => "image/png",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "application/octet-stream"
        };
    }
}
