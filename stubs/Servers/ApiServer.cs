// Stand-in for the game's web API server (accounts, sessions, wallet, wins, leaderboard, PC checkout)
// and for the plain-HTTP Facebook Graph requests that GAME_HOST_MAP sends to this machine.
// Plain HTTP on 127.0.0.1; users are kept in a JSON file. It never marks a user paid by itself:
// the full version is only set through UpdateFullVersion.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Facebook.Unity;

namespace Servers
{
    public class ApiServer : IDisposable
    {
        #region Data

        public class User
        {
            public int id;
            public int platform;
            public string username = "", name = "", email = "", passwordHash = "";
            public string facebookId = "", appleId = "", guestDeviceId = "";
            public string deviceId = "";
            public int gender;
            public int skullybucks, golddollars;
            public bool fullVersion;
            public string purchasedAvatars = "";
            public int currentAvatar = -1;
            public List<string> wins = new List<string>();
        }

        public class Store
        {
            public int nextId = 1;
            public List<User> users = new List<User>();
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        static readonly JsonSerializerOptions replyJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        readonly int port;
        readonly string usersFile;
        readonly object sync = new object();
        Store store;
        HttpListener listener;

        #endregion

        public ApiServer(int port, string usersFile)
        {
            this.port = port;
            this.usersFile = usersFile;
        }

        public void Start()
        {
            store = File.Exists(usersFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(usersFile), json) : new Store();
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (listener != null)
                listener.Close();
            listener = null;
        }

        async Task Listen()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            int code = 200;
            string type = "application/json";
            byte[] body;
            try
            {
                NameValueCollection form = ReadForm(context.Request);
                string path = context.Request.Url.AbsolutePath;
                string name = path.Substring(path.LastIndexOf('/') + 1);
                object reply;
                lock (sync)
                    reply = Endpoint(name, form);
                if (reply != null)
                    body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, replyJson));
                else if (name == "checkout")
                {
                    type = "text/html";
                    body = Encoding.UTF8.GetBytes("<html><body><h1>Test checkout</h1><p>This checkout on 127.0.0.1 takes no payment. "
                        + "Nothing was bought and nothing is unlocked.</p></body></html>");
                }
                else
                    body = Graph(context.Request.Url.PathAndQuery, ref code, ref type);
                Console.WriteLine("api: " + context.Request.HttpMethod + " " + path + " -> " + code);
            }
            catch (Exception e)
            {
                code = 500;
                body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Reply(false, "Server error: " + e.Message)));
            }
            try
            {
                context.Response.StatusCode = code;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            var form = new NameValueCollection(request.QueryString);
            if (request.HasEntityBody)
            {
                string text;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
                form.Add(HttpUtility.ParseQueryString(text));
            }
            return form;
        }

        #region API

        /// <summary>The reply of an API endpoint, or null when the name is not one.</summary>
        object Endpoint(string name, NameValueCollection form)
        {
            User user;
            switch (name)
            {
                case "user_login":
                    return Login(form);
                case "user_autoLogin":
                    user = Find(form["userid"]);
                    if (user == null)
                        return Reply(false, "User not found");
                    // The stored login is only good on the device that last signed in.
                    if (user.deviceId != (form["deviceId"] ?? ""))
                        return Reply(false, "Session Expired! Login Again.");
                    return Reply(true, "Login successful", user);
                case "user_register":
                    return Register(form);
                case "user_device":
                    user = Find(form["userid"]);
                    return user == null ? Reply(false, "User not found") : Reply(true, "", user);
                case "saveUserData":
                    user = Find(form["user_id"]);
                    if (user == null)
                        return Reply(false, "User not found");
                    user.skullybucks = Int(form["skullybucks"], user.skullybucks);
                    user.golddollars = Int(form["golddollars"], user.golddollars);
                    user.purchasedAvatars = form["purchasedAvatars"] ?? user.purchasedAvatars;
                    user.currentAvatar = Int(form["currentAvatar"], user.currentAvatar);
                    Save();
                    return Reply(true, "User data saved", user);
                case "saveWinData":
                    user = Find(form["user_id"]);
                    if (user == null)
                        return Reply(false, "User not found");
                    user.wins.Add(DateTime.UtcNow.ToString("yyyy-MM-dd"));
                    Save();
                    return Reply(true, "Win saved", user);
                case "GetPlayerDetails":
                    user = Find(form["user_id"]);
                    return user == null ? Reply(false, "User not found") : Reply(true, "", user);
                case "topplayers":
                    string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
                    return new Dictionary<string, object> {
                        ["status"] = true, ["statusCode"] = "200",
                        ["dailydata"] = Top(u => u.wins.Count(d => d == today)),
                        ["overalldata"] = Top(u => u.wins.Count) };
                case "generateUrl":
                    user = Find(form["uid"]);
                    if (user == null)
                        return Reply(false, "User not found");
                    var checkout = Reply(true, "");
                    checkout["url"] = "http://127.0.0.1:" + port + "/checkout?uid=" + user.id + "&ptype=" + Int(form["ptype"], 0);
                    return checkout;
                case "UpdateFullVersion":
                    user = Find(form["user_id"]);
                    if (user == null)
                        return Reply(false, "User not found");
                    user.fullVersion = true;
                    Save();
                    return Reply(true, "Full version updated", user);
            }
            return null;
        }

        /// <summary>platform_id 1 username/email + password, 2 Facebook (facebookId), 3 guest (deviceId), 4 Apple (appleId).</summary>
        object Login(NameValueCollection form)
        {
            string deviceId = form["deviceId"] ?? "";
            User user;
            switch (Int(form["platform_id"], 0))
            {
                case 1:
                    string login = (form["username"] ?? "").Trim();
                    user = store.users.FirstOrDefault(u => u.platform == 1 && login.Length > 0
                        && (string.Equals(u.username, login, StringComparison.OrdinalIgnoreCase) || string.Equals(u.email, login, StringComparison.OrdinalIgnoreCase)));
                    if (user == null || !CheckPassword(form["password"] ?? "", user.passwordHash))
                        return Reply(false, "Invalid Username/Password");
                    break;
                case 2:
                    user = External(2, form["facebookId"], u => u.facebookId, (u, id) => u.facebookId = id, form);
                    if (user == null)
                        return Reply(false, "Facebook id missing");
                    break;
                case 3:
                    if (deviceId.Length == 0)
                        return Reply(false, "Device id missing");
                    user = External(3, deviceId, u => u.guestDeviceId, (u, id) => u.guestDeviceId = id, form);
                    break;
                case 4:
                    user = External(4, form["appleId"], u => u.appleId, (u, id) => u.appleId = id, form);
                    if (user == null)
                        return Reply(false, "Apple id missing");
                    break;
                default:
                    return Reply(false, "Unknown platform");
            }
            user.deviceId = deviceId;
            Save();
            return Reply(true, "Login successful", user);
        }

        /// <summary>The user signed in through an outside id (created on first sign-in); name and email are taken when sent.</summary>
        User External(int platform, string id, Func<User, string> key, Action<User, string> setKey, NameValueCollection form)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            User user = store.users.FirstOrDefault(u => u.platform == platform && key(u) == id);
            if (user == null)
            {
                user = new User { id = store.nextId++, platform = platform };
                setKey(user, id);
                store.users.Add(user);
            }
            if (!string.IsNullOrEmpty(form["name"])) user.name = form["name"];
            if (!string.IsNullOrEmpty(form["username"])) user.username = form["username"];
            if (!string.IsNullOrEmpty(form["email"])) user.email = form["email"];
            if (user.name.Length == 0)
                user.name = (platform == 3 ? "Guest" : "Player") + user.id;
            return user;
        }

        object Register(NameValueCollection form)
        {
            string username = (form["username"] ?? "").Trim(), email = (form["useremail"] ?? "").Trim(), password = form["password"] ?? "";
            if (username.Length == 0 || password.Length == 0)
                return Reply(false, "Username and password are required");
            if (store.users.Any(u => u.platform == 1 && string.Equals(u.username, username, StringComparison.OrdinalIgnoreCase)))
                return Reply(false, "Username already exists");
            if (email.Length > 0 && store.users.Any(u => u.platform == 1 && string.Equals(u.email, email, StringComparison.OrdinalIgnoreCase)))
                return Reply(false, "Email already registered");
            var user = new User { id = store.nextId++, platform = 1, username = username, email = email,
                name = (form["name"] ?? "").Trim(), gender = Int(form["gender"], 0), passwordHash = HashPassword(password) };
            if (user.name.Length == 0)
                user.name = username;
            store.users.Add(user);
            Save();
            return Reply(true, "Registration successful", user);
        }

        List<Dictionary<string, object>> Top(Func<User, int> wins)
        {
            return store.users.Select(u => new { u, n = wins(u) }).Where(x => x.n > 0).OrderByDescending(x => x.n).ThenBy(x => x.u.id).Take(10)
                .Select(x => new Dictionary<string, object> { ["userId"] = x.u.id.ToString(), ["matchWin"] = x.n.ToString(), ["user_name"] = x.u.name }).ToList();
        }

        /// <summary>The reply shape of every account endpoint: status, message and data (0 or 1 user entry).</summary>
        static Dictionary<string, object> Reply(bool status, string message, User user = null)
        {
            var data = new List<Dictionary<string, object>>();
            if (user != null)
                data.Add(new Dictionary<string, object> {
                    ["user_id"] = user.id, ["userplatform"] = user.platform, ["deviceId"] = user.deviceId,
                    ["user_name"] = user.name, ["skullybucks"] = user.skullybucks, ["goldolars"] = user.golddollars,
                    ["gender"] = user.gender, ["user_payment_status"] = user.fullVersion ? "true" : "false",
                    ["purchasedAvatars"] = user.purchasedAvatars, ["currentAvatar"] = user.currentAvatar });
            return new Dictionary<string, object> { ["status"] = status, ["message"] = message, ["data"] = data };
        }

        User Find(string id)
        {
            int n = Int(id, -1);
            return store.users.FirstOrDefault(u => u.id == n);
        }

        static int Int(string value, int fallback)
        {
            int n;
            return int.TryParse(value, out n) ? n : fallback;
        }

        static string HashPassword(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32));
        }

        static bool CheckPassword(string password, string stored)
        {
            string[] parts = stored.Split(':');
            if (parts.Length != 2)
                return false;
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parts[0]), 10000, HashAlgorithmName.SHA256, 32);
            return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(parts[1]));
        }

        void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(usersFile));
            Directory.CreateDirectory(dir);
            string temp = usersFile + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(store, json));
            File.Move(temp, usersFile, true);
        }

        #endregion

        #region Graph

        /// <summary>Graph answers about the test identity in GAME_FB_IDENTITY: "/me?fields=...", "/{id}", "/{id}/picture".</summary>
        static byte[] Graph(string pathAndQuery, ref int code, ref string type)
        {
            string node, edge;
            Dictionary<string, string> query;
            GraphIdentity.ParseQuery(pathAndQuery, out node, out edge, out query);
            GraphIdentity identity = GraphIdentity.FromSetting();
            object reply;
            string error = null, fields;
            if (identity == null || !identity.IsNode(node) || (edge != "" && edge != "picture"))
            {
                code = 404;
                reply = new Dictionary<string, object> { ["status"] = false, ["message"] = "Unknown endpoint" };
            }
            else if (edge == "picture")
            {
                // In this stub every picture request gets the same fixed PNG body with status 200,
                // whereas Facebook's Graph API by default answers /{id}/picture with a redirect to
                // the profile picture.
                type = "image/png";
                return blankPng;
            }
            else if (node == "me" && string.IsNullOrEmpty(query.GetValueOrDefault("access_token")))
            {
                code = 400;
                reply = GraphIdentity.ErrorBody("An active access token must be used to query information about the current user.", "OAuthException", 2500);
            }
            else
            {
                query.TryGetValue("fields", out fields);
                reply = identity.Fields(fields, out error);
                if (reply == null)
                {
                    code = 400;
                    reply = GraphIdentity.ErrorBody(error, "OAuthException", 100);
                }
            }
            return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, replyJson));
        }

        #endregion
    }
}
