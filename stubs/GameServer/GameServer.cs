using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GarrisonGameServer
{
    /// <summary>
    /// The game-server stand-in: HTTP on 127.0.0.1 (register, login, version, update URL, events,
    /// table and bundle downloads) and the Photon stand-in's TCP port. Start with port 0 picks a
    /// free port; HttpPort and PhotonPort tell which.
    /// </summary>
    public class GameServer
    {
        public const int DefaultHttpPort = 8080;
        public const int DefaultPhotonPort = 4532;
        public const string ApplicationName = "GWorld";
        private const int FirstMasterID = 1000001;

        public string StreamingAssetsPath { get; }
        public string StartPlayerPath { get; set; }
        /// <summary>Where accounts are kept between runs; null keeps them in memory only.</summary>
        public string DataFile { get; set; }
        /// <summary>Answer of /game/version: "latest;minimum" version codes.</summary>
        public string Version { get; set; } = "1;1";
        /// <summary>Answer of /game/get/updateurl; null answers the server's own base address.</summary>
        public string UpdateUrl { get; set; }
        public string ServerGuid { get; set; } = Guid.NewGuid().ToString();
        public int HttpPort { get; private set; }
        public int PhotonPort { get; private set; }

        internal readonly object Sync = new object();
        private readonly Dictionary<int, Account> accounts = new Dictionary<int, Account>();
        private readonly List<PhotonSession> sessions = new List<PhotonSession>();
        private HttpListener http;
        private TcpListener tcp;
        private int roomCount;
        internal readonly Social Social;

        public GameServer(string streamingAssetsPath)
        {
            StreamingAssetsPath = Path.GetFullPath(streamingAssetsPath);
            StartPlayerPath = Path.Combine(AppContext.BaseDirectory, "start-player.json");
            Social = new Social(this);
        }

        public void Start(int httpPort = DefaultHttpPort, int photonPort = DefaultPhotonPort)
        {
            if (DataFile != null && File.Exists(DataFile))
            {
                foreach (Account a in JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(DataFile)))
                    accounts[a.MasterID] = a;
            }
            tcp = new TcpListener(IPAddress.Loopback, photonPort);
            tcp.Start();
            PhotonPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
            StartHttp(httpPort);
            StartThread("GameServer photon", AcceptPhoton);
            StartThread("GameServer http", ServeHttp);
        }

        public void Stop()
        {
            http?.Close();
            tcp?.Stop();
            PhotonSession[] open;
            lock (Sync)
                open = sessions.ToArray();
            foreach (PhotonSession s in open)
                s.Close();
        }

        /// <summary>
        /// An operator's command, as typed to the server or scheduled with --at: "drop" cuts every
        /// Photon connection, "mute" leaves them open but silent, "stop" takes the server down,
        /// "start" brings it back, "restart" brings it back as a new server (new ServerGuid),
        /// "kick MID" sends KickFromServer to that player. Returns what was done.
        /// </summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            PhotonSession[] open;
            lock (Sync)
                open = sessions.ToArray();
            switch (words.Length > 0 ? words[0] : string.Empty)
            {
                case "drop":
                    foreach (PhotonSession s in open)
                        s.Close();
                    return "dropped " + open.Length + " connection(s)";
                case "mute":
                    foreach (PhotonSession s in open)
                        s.Muted = true;
                    return "muted " + open.Length + " connection(s)";
                case "stop":
                    Stop();
                    return "stopped";
                case "start":
                    Start(HttpPort, PhotonPort);
                    return "started";
                case "restart":
                    Stop();
                    ServerGuid = Guid.NewGuid().ToString();
                    Start(HttpPort, PhotonPort);
                    return "restarted as " + ServerGuid;
                case "kick":
                    int mid;
                    Account a;
                    lock (Sync)
                        a = words.Length > 1 && int.TryParse(words[1], out mid) ? FindAccount(mid) : null;
                    PhotonSession session = a?.Session;
                    if (session == null)
                        return "not logged in";
                    session.Kick(Keys.KickAnotherDeviceLogin);
                    return "kicked " + a.MasterID;
                default:
                    return "commands: drop, mute, stop, start, restart, kick MID, quit";
            }
        }

        internal string BaseUrl { get { return "http://127.0.0.1:" + HttpPort + "/"; } }

        internal Account FindAccount(int masterID)
        {
            Account a;
            return accounts.TryGetValue(masterID, out a) ? a : null;
        }

        internal IEnumerable<Account> Accounts { get { return accounts.Values; } }
        /// <summary>The logged-in connections, and the one of that player if online.</summary>
        internal List<PhotonSession> OnlineSessions()
        {
            lock (Sync)
                return sessions.Where(s => s.Account != null).ToList();
        }

        internal PhotonSession SessionOf(int masterID)
        {
            return OnlineSessions().LastOrDefault(s => s.Account.MasterID == masterID);
        }

        internal int NewRoomNumber()
        {
            return Interlocked.Increment(ref roomCount);
        }

        internal void Save()
        {
            if (DataFile == null)
                return;
            string dir = Path.GetDirectoryName(Path.GetFullPath(DataFile));
            Directory.CreateDirectory(dir);
            File.WriteAllText(DataFile, JsonSerializer.Serialize(accounts.Values.ToList()));
        }

        internal void Closed(PhotonSession session)
        {
            lock (Sync)
                sessions.Remove(session);
        }

        private void StartHttp(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port;
                if (p == 0)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                http = new HttpListener();
                http.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    http.Start();
                    HttpPort = p;
                    return;
                }
                catch (HttpListenerException)
                {
                    http.Close();
                    if (port != 0 || attempt >= 10)
                        throw;
                }
            }
        }

        private static void StartThread(string name, ThreadStart run)
        {
            Thread t = new Thread(run);
            t.IsBackground = true;
            t.Name = name;
            t.Start();
        }

        private void AcceptPhoton()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcp.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                PhotonSession session = new PhotonSession(this, client);
                lock (Sync)
                    sessions.Add(session);
                StartThread("GameServer session", session.Run);
            }
        }

        private void ServeHttp()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            var q = ctx.Request.QueryString;
            try
            {
                if (path == "/auth/register")
                    Reply(ctx, 200, "application/json", Register(q["name"], q["authtype"]));
                else if (path == "/auth/login")
                    Reply(ctx, 200, "text/plain", Login(q["user"], q["pwd"], q["authtype"]));
                else if (path == "/game/version")
                    Reply(ctx, 200, "text/plain", Version);
                else if (path == "/game/get/updateurl")
                    Reply(ctx, 200, "text/plain", UpdateUrl ?? BaseUrl);
                else if (path == "/game/get/downloadurl")
                    Reply(ctx, 200, "text/plain", BaseUrl + "res/{0}/");
                else if (path == "/admin/announce")
                {
                    Social.Announce(q["text"] ?? "");
                    Reply(ctx, 200, "text/plain", "ok");
                }
                else if (path == "/game/get/events")
                {
                    string events = Path.Combine(StreamingAssetsPath, "events", "events_all.json");
                    Reply(ctx, 200, "application/json", File.Exists(events) ? File.ReadAllText(events) : "{}");
                }
                else if (path.StartsWith("/json/"))
                    ServeFile(ctx, Path.Combine(StreamingAssetsPath, "json"), path.Substring(6));
                else if (path.StartsWith("/res/"))
                {
                    // /res/<platform>/<file>: the platform folder if there is one, else res/ itself
                    string rest = path.Substring(5);
                    string res = Path.Combine(StreamingAssetsPath, "res");
                    int slash = rest.IndexOf('/');
                    if (slash > 0 && !File.Exists(Safe(res, rest)))
                        rest = rest.Substring(slash + 1);
                    ServeFile(ctx, res, rest);
                }
                else
                    Reply(ctx, 404, "text/plain", "not found");
            }
            catch (Exception e)
            {
                Reply(ctx, 500, "text/plain", e.Message);
            }
        }

        /// <summary>
        /// A new guest (MasterID and password), or, with an outside id, the account already
        /// linked to it.
        /// </summary>
        private string Register(string name, string authType)
        {
            // authtype is RegisterType's name or number: Google (REGISTER_GOOGLE, 5) or Apple (REGISTER_APPLE, 6)
            bool google = authType == "REGISTER_GOOGLE" || authType == "Google" || authType == "5";
            bool apple = authType == "REGISTER_APPLE" || authType == "Apple" || authType == "6";
            Account a;
            lock (Sync)
            {
                a = string.IsNullOrEmpty(name) ? null : accounts.Values.FirstOrDefault(o => google ? o.Google == name : apple && o.Apple == name);
                if (a == null)
                {
                    a = NewAccount();
                    if (google)
                        a.Google = name;
                    else if (apple)
                        a.Apple = name;
                    accounts[a.MasterID] = a;
                    Save();
                }
            }
            return JsonSerializer.Serialize(new Dictionary<string, object> { { "Result", "ok" }, { "MasterID", a.MasterID }, { "Password", a.Password } });
        }

        private Account NewAccount()
        {
            JsonObject start = JsonNode.Parse(File.ReadAllText(StartPlayerPath)).AsObject();
            Account a = new Account
            {
                MasterID = accounts.Count == 0 ? FirstMasterID : accounts.Keys.Max() + 1,
                Password = Convert.ToHexString(Guid.NewGuid().ToByteArray()).Substring(0, 16).ToLowerInvariant(),
                Profile = start["profile"].AsObject(),
                Troops = start["troops"].AsArray(),
            };
            a.Profile["masterid"] = a.MasterID;
            a.Profile["username"] = a.MasterID.ToString();
            return a;
        }

        /// <summary>
        /// URL_Login: "mid;token", or InvalidUsernameOrPassword, InvalidFacebook, NotSupported,
        /// Unknown. authtype is RegisterType's number: 1 (MasterID) and 4 (Phone) sign in with
        /// MasterID and password, 7 (Facebook) with a linked Facebook id.
        /// </summary>
        private string Login(string user, string pwd, string authType)
        {
            int type;
            if (string.IsNullOrEmpty(user) || !int.TryParse(authType, out type))
                return "Unknown";
            lock (Sync)
            {
                Account a;
                if (type == 1 || type == 4)
                {
                    int mid;
                    a = int.TryParse(user, out mid) ? FindAccount(mid) : null;
                    if (a == null || a.Password != pwd)
                        return "InvalidUsernameOrPassword";
                }
                else if (type == 7)
                {
                    a = accounts.Values.FirstOrDefault(o => o.Facebook == user);
                    if (a == null)
                        return "InvalidFacebook";
                }
                else
                    return "NotSupported";
                a.Token = Random.Shared.NextInt64(1, long.MaxValue);
                return a.MasterID + ";" + a.Token;
            }
        }

        private static string Safe(string root, string relative)
        {
            string full = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(relative)));
            return full.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) ? full : null;
        }

        private static void ServeFile(HttpListenerContext ctx, string root, string relative)
        {
            string file = Safe(root, relative);
            if (file == null || !File.Exists(file))
                Reply(ctx, 404, "text/plain", "not found");
            else
                Reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, string text)
        {
            Reply(ctx, status, type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                ctx.Response.Abort();
            }
        }
    }
}
