// Stand-in for the game's server: the REST back end (configuration, keys, user profile, saves, dynamic store) on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// A plain HTTP server on a loopback port answering what RestAPIController and 002_BelroLix's
    /// services ask for: "/" the keys (GameServer/keys.json), "/environment" the profile and store
    /// addresses, "/profile?action=register|game_get|game_set" the profile and its save, "/store" the
    /// catalogue (GameServer/store.json). Profiles and saves are kept in memory and in the state file.
    /// A request whose name is in <see cref="failing"/> is answered with 500.
    /// </summary>
    public sealed class LocalGameServer : IDisposable
    {
        private sealed class State
        {
            public Dictionary<string, string> profiles { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, string> saves { get; set; } = new Dictionary<string, string>();
        }

        private static readonly string s_DataFolder = Path.Combine(AppContext.BaseDirectory, "GameServer");

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly string m_StateFile;
        private readonly State m_State = new State();
        private readonly Dictionary<string, int> m_Requests = new Dictionary<string, int>();
        private readonly object m_Lock = new object();

        /// <summary>Names of requests ("keys", "environment", "register", "game_get", "game_set", "store") answered with a server error.</summary>
        public readonly HashSet<string> failing = new HashSet<string>();

        public LocalGameServer(string stateFile)
        {
            m_StateFile = stateFile;
            if (File.Exists(m_StateFile))
            {
                m_State = JsonSerializer.Deserialize<State>(File.ReadAllText(m_StateFile));
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            m_Listener.Prefixes.Add(url + "/");
            m_Listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The base address, the value for GAME_SERVER_URL.</summary>
        public string url { get; private set; }

        /// <summary>Access token of each registered device id.</summary>
        public IReadOnlyDictionary<string, string> profiles { get { lock (m_Lock) { return new Dictionary<string, string>(m_State.profiles); } } }

        /// <summary>The uploaded save (GameSaveData JSON) of each access token.</summary>
        public IReadOnlyDictionary<string, string> saves { get { lock (m_Lock) { return new Dictionary<string, string>(m_State.saves); } } }

        /// <summary>How many requests of this name arrived.</summary>
        public int RequestCount(string name)
        {
            lock (m_Lock)
            {
                int count;
                return m_Requests.TryGetValue(name, out count) ? count : 0;
            }
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await m_Listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int code = 200;
                string body;
                lock (m_Lock)
                {
                    body = Answer(context.Request, ref code);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string Answer(HttpListenerRequest request, ref int code)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string name = path == "" ? "keys" : path == "/environment" ? "environment" : path == "/store" ? "store"
                        : path == "/profile" ? request.QueryString["action"] ?? "" : "";
            int count;
            m_Requests.TryGetValue(name, out count);
            m_Requests[name] = count + 1;
            if (failing.Contains(name))
            {
                code = 500;
                return "{\"error\":\"server error\"}";
            }
            switch (name)
            {
                case "keys":
                    return File.ReadAllText(Path.Combine(s_DataFolder, "keys.json"));
                case "store":
                    return File.ReadAllText(Path.Combine(s_DataFolder, "store.json"));
                case "environment":
                    return JsonSerializer.Serialize(new Dictionary<string, string> { { "userProfileURL", url + "/profile" }, { "dynamicStoreURL", url + "/store" } });
                case "register":
                    return Register(request.QueryString["deviceuid"], ref code);
            }
            string token = request.QueryString["ubimobi_access_token"];
            if (name != "game_get" && name != "game_set")
            {
                code = 404;
                return "{\"error\":\"not found\"}";
            }
            if (string.IsNullOrEmpty(token) || !m_State.profiles.ContainsValue(token))
            {
                code = 401;
                return "{\"error\":\"unknown access token\"}";
            }
            string save;
            if (name == "game_get")
            {
                return m_State.saves.TryGetValue(token, out save) ? "[" + save + "]" : "[]";
            }
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                save = HttpUtility.ParseQueryString(reader.ReadToEnd())["data"];
            }
            if (string.IsNullOrEmpty(save))
            {
                code = 400;
                return "{\"error\":\"no data\"}";
            }
            m_State.saves[token] = save;
            Keep();
            return "{\"status\":\"ok\"}";
        }

        private string Register(string deviceId, ref int code)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                code = 400;
                return "{\"error\":\"no device\"}";
            }
            string token;
            if (!m_State.profiles.TryGetValue(deviceId, out token))
            {
                token = Guid.NewGuid().ToString("N");
                m_State.profiles[deviceId] = token;
                Keep();
            }
            Dictionary<string, string> device = new Dictionary<string, string>
            {
                { "federated_id", "fed-" + deviceId }, { "ubimobi_access_token", token }, { "passport", "true" },
            };
            return JsonSerializer.Serialize(new Dictionary<string, Dictionary<string, string>> { { "device", device } });
        }

        private void Keep()
        {
            File.WriteAllText(m_StateFile, JsonSerializer.Serialize(m_State));
        }
    }
}
