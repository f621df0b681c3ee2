// The game server stand-in: HTTP on 127.0.0.1 (version.json, the "data" bundle's tables, protocolx.php).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Server
{
    public partial class GameServer
    {
        public const int MaxHeart = 5, HeartSeconds = 1500, ChestSlots = 4, MaxQuests = 3, MaxCreatureLevel = 13;

        readonly object _lock = new object();
        readonly Dictionary<string, List<JsonObject>> _tables = new Dictionary<string, List<JsonObject>>();
        readonly HashSet<string> _paid = new HashSet<string>();
        readonly Random _rnd = new Random();
        TcpListener _listener;
        long _nextUser = 1, _nextAccount = 100001, _nextOrder = 1;

        public int Port { get; private set; }
        public string DataDir { get; }
        public string Version { get; set; }
        /// <summary>Prints a line per request (the command line server does).</summary>
        public bool LogRequests { get; set; }
        /// <summary>Accounts by user id; lock on the server (or call after requests settle) to read.</summary>
        public Dictionary<long, Account> Accounts { get; } = new Dictionary<long, Account>();

        GameServer(string dataDir, string version)
        {
            DataDir = dataDir;
            Version = version;
        }

        /// <summary>Starts listening on 127.0.0.1:httpPort (0 picks a free port, see Port).</summary>
        public static GameServer Start(int httpPort, string dataDir, string version)
        {
            var server = new GameServer(dataDir, version);
            server._listener = new TcpListener(IPAddress.Loopback, httpPort);
            server._listener.Start();
            server.Port = ((IPEndPoint)server._listener.LocalEndpoint).Port;
            _ = AcceptLoop(server._listener, server.Serve);
            return server;
        }

        public void Stop() => _listener.Stop();

        /// <summary>The store confirms this receipt as paid: the next 3002/3901 carrying it is granted.</summary>
        public void MarkPaid(string receipt) { lock (_lock) _paid.Add(receipt); }

        public Account FindByNpsn(string npsn) { lock (_lock) return Accounts.Values.FirstOrDefault(a => a.Npsn == npsn); }

        /// <summary>Serves each connection to the listener on its own task until the listener stops.</summary>
        internal static async Task AcceptLoop(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var buf = new List<byte>();
                    var chunk = new byte[8192];
                    int headEnd;
                    while ((headEnd = HeadEnd(buf)) < 0)
                    {
                        int n = stream.Read(chunk, 0, chunk.Length);
                        if (n <= 0) return;
                        buf.AddRange(chunk.Take(n));
                    }
                    string[] lines = Encoding.ASCII.GetString(buf.ToArray(), 0, headEnd).Split("\r\n");
                    string[] request = lines[0].Split(' ');
                    int length = 0;
                    foreach (var line in lines.Skip(1))
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    while (buf.Count < headEnd + 4 + length)
                    {
                        int n = stream.Read(chunk, 0, chunk.Length);
                        if (n <= 0) return;
                        buf.AddRange(chunk.Take(n));
                    }
                    string body = Encoding.UTF8.GetString(buf.ToArray(), headEnd + 4, length);
                    var (status, type, data) = Handle(request[0], request.Length > 1 ? request[1] : "/", body);
                    if (LogRequests && request[0] == "GET") Console.WriteLine($"[server] GET {Uri.UnescapeDataString(request[1])} {status}");
                    string head = $"HTTP/1.1 {status} {(status == 200 ? "OK" : "Not Found")}\r\nContent-Type: {type}\r\n" +
                                  $"Content-Length: {data.Length}\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(head));
                    stream.Write(data);
                }
                catch (IOException) { }
            }
        }

        static int HeadEnd(List<byte> b)
        {
            for (int i = 0; i + 3 < b.Count; i++)
                if (b[i] == '\r' && b[i + 1] == '\n' && b[i + 2] == '\r' && b[i + 3] == '\n') return i;
            return -1;
        }

        (int, string, byte[]) Handle(string method, string target, string body)
        {
            const string json = "application/json";
            string path = target.Split('?')[0];
            if (method == "GET" && path.EndsWith("/version.json"))
                return (200, json, Encoding.UTF8.GetBytes(new JsonObject { ["version"] = Version, ["build"] = 1 }.ToJsonString()));
            if (method == "GET" && path.Contains("/data/") && path.EndsWith(".json"))
            {
                string name = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
                string file = Path.Combine(DataDir, name);
                if (Path.GetFileName(name) == name && File.Exists(file)) return (200, json, File.ReadAllBytes(file));
            }
            if (method == "POST" && path.EndsWith("/protocolx.php"))
            {
                string enc = body.Split('&').Where(p => p.StartsWith("enc=")).Select(p => WebUtility.UrlDecode(p.Substring(4))).FirstOrDefault();
                return (200, json, Encoding.UTF8.GetBytes(Api(enc ?? "")));
            }
            return (404, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        /// <summary>Answers one `{"cmd":N,"info":[...]}` request with `{"cmd":N,"errno":E,"info":...}`.</summary>
        public string Api(string enc)
        {
            var m = Regex.Match(enc, "\"cmd\"\\s*:\\s*(-?\\d+)");
            int cmd = m.Success ? int.Parse(m.Groups[1].Value) : 0;
            int err;
            JsonNode info;
            lock (_lock)
            {
                try { (err, info) = m.Success ? Run(cmd, new Args(enc)) : (-1001, null); }
                catch (Exception e) { Console.Error.WriteLine($"cmd {cmd}: {e}"); (err, info) = (-1001, null); }
            }
            if (LogRequests) Console.WriteLine($"[server] cmd {cmd} errno {err}");
            return new JsonObject { ["cmd"] = cmd, ["errno"] = err, ["info"] = info ?? new JsonObject() }.ToJsonString();
        }

        /// <summary>The info array, read leniently: strings are quoted raw (no escapes), the rest are bare tokens.</summary>
        class Args
        {
            readonly List<string> _a = new List<string>();

            public Args(string enc)
            {
                int i = enc.IndexOf('[', Math.Max(0, enc.IndexOf("\"info\"", StringComparison.Ordinal)));
                if (i < 0) return;
                i++;
                while (i < enc.Length)
                {
                    while (i < enc.Length && char.IsWhiteSpace(enc[i])) i++;
                    if (i >= enc.Length || enc[i] == ']') break;
                    if (enc[i] == '"')
                    {
                        int end = enc.IndexOf('"', i + 1);
                        if (end < 0) end = enc.Length;
                        _a.Add(enc.Substring(i + 1, end - i - 1));
                        i = end + 1;
                    }
                    else
                    {
                        int end = i;
                        while (end < enc.Length && enc[end] != ',' && enc[end] != ']') end++;
                        _a.Add(enc.Substring(i, end - i).Trim());
                        i = end;
                    }
                    while (i < enc.Length && char.IsWhiteSpace(enc[i])) i++;
                    if (i < enc.Length && enc[i] == ',') i++;
                }
            }

            public string S(int i) => i < _a.Count ? _a[i] : "";
            public long L(int i) => long.TryParse(S(i), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
            public int N(int i) => (int)L(i);
            public double D(int i) => double.TryParse(S(i), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;
            public string B(int i)
            {
                try { return Encoding.UTF8.GetString(Convert.FromBase64String(S(i))); }
                catch (FormatException) { return S(i); }
            }
        }

        // ---- data tables (src/Resources/Data/<name>.json, root key = file name) ----

        List<JsonObject> Table(string name)
        {
            if (_tables.TryGetValue(name, out var rows)) return rows;
            string file = Path.Combine(DataDir, name + ".json");
            if (!File.Exists(file)) return new List<JsonObject>();
            var root = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            var arr = (root[name] ?? root.Select(p => p.Value).FirstOrDefault(v => v is JsonArray)) as JsonArray;
            return _tables[name] = arr?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
        }

        static int I(JsonObject row, string key)
        {
            var v = row?[key] as JsonValue;
            if (v == null) return 0;
            if (v.TryGetValue<double>(out var d)) return (int)d;
            return int.TryParse(v.ToString(), out var n) ? n : 0;
        }

        static string S(JsonObject row, string key) => row?[key] is JsonValue v ? v.ToString() : "";

        int Rand(int min, int max) => max > min ? _rnd.Next(min, max + 1) : min;

        int Clvl(string name, int level) => I(Table("creatures").FirstOrDefault(r => S(r, "name") == name && I(r, "level") == level), "id");

        JsonObject CreatureRow(int clvl) => Table("creatures").FirstOrDefault(r => I(r, "id") == clvl);

        /// <summary>The owned creature whose (name, level) row has this id, matched by name.</summary>
        OwnedCreature Owned(Account u, int clvl) => u.Creature(S(CreatureRow(clvl), "name"));

        JsonObject ShopRow(string name) => Table("item_shop").FirstOrDefault(r => S(r, "name") == name);

        /// <summary>The chest row of that name for the tier: the exact tier, else the highest below, else the first.</summary>
        JsonObject ChestRow(string name, int tier)
        {
            var rows = Table("chests").Where(r => S(r, "name") == name).ToList();
            return rows.FirstOrDefault(r => I(r, "tier_bonus") == tier)
                ?? rows.Where(r => I(r, "tier_bonus") <= tier).OrderBy(r => I(r, "tier_bonus")).LastOrDefault()
                ?? rows.FirstOrDefault();
        }

        string DefaultChest()
        {
            var names = Table("chests").Select(r => S(r, "name")).ToList();
            return names.Contains("item_gacha_medium") ? "item_gacha_medium" : names.FirstOrDefault();
        }

        (int cards, int gold) UpgradeCost(int level)
        {
            var rows = Table("upgrades");
            var row = rows.FirstOrDefault(r => I(r, "level") == level) ?? rows.LastOrDefault();
            return (I(row, "card"), I(row, "gold"));
        }

        /// <summary>The level reached with this exp: the xp table's rows are the exp each level needs.</summary>
        int LevelOf(int exp)
        {
            var rows = Table("xp");
            int sum = 0;
            foreach (var r in rows)
            {
                sum += I(r, "xp");
                if (sum > exp) return I(r, "id");
            }
            return rows.Count > 0 ? I(rows[^1], "id") : 1;
        }

        /// <summary>PvP tier from medals: the last pvp row whose rank_req the medals reach (ids are 100 + tier).</summary>
        (int tier, string name) Tier(Account u)
        {
            var row = Table("pvp").Where(r => I(r, "rank_req") <= u.Medals).LastOrDefault() ?? Table("pvp").FirstOrDefault();
            return row == null ? (0, "") : (I(row, "id") - 100, S(row, "title"));
        }

        // ---- time ----

        static DateTime Now => DateTime.UtcNow;
        static string Iso(DateTime t) => t.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        static long Unix(DateTime t) => (long)(t - DateTime.UnixEpoch).TotalSeconds;
    }
}
