// The TCP battle server stand-in: hello → auth (10002) → join → force start → user list (the player and an AI
// name from ai_name) → map load; game packets are accepted. Wire format (stubs/Protocol/Packets.cs): one
// UTF-8 JSON object {"proto":N, ...fields} per line; GC_* 1-6 to the client, CS_* 101-108 from it.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server
{
    public class BattleServer
    {
        const int GcHello = 1, GcCheckAuthRes = 2, GcJoinGameRes = 4, GcUserListNoti = 5, GcStartMapLoadReq = 6;
        const int CsCheckAuthReq = 101, CsJoinGameReq = 102, CsForceStartReq = 103;
        const int AuthOk = 10002;

        readonly string[] _aiNames;
        readonly Random _rnd = new Random();
        TcpListener _listener;

        public int Port { get; private set; }
        public bool LogPackets { get; set; }

        BattleServer(string dataDir)
        {
            var json = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "ai_name.json")));
            _aiNames = json["ai_name"].AsArray().Select(n => (string)n["name"]).ToArray();
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port, see Port).</summary>
        public static BattleServer Start(int port, string dataDir)
        {
            var server = new BattleServer(dataDir);
            server._listener = new TcpListener(IPAddress.Loopback, port);
            server._listener.Start();
            server.Port = ((IPEndPoint)server._listener.LocalEndpoint).Port;
            _ = GameServer.AcceptLoop(server._listener, server.Serve);
            return server;
        }

        public void Stop() => _listener.Stop();

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.UTF8);
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    void Send(int proto, JsonObject fields = null)
                    {
                        fields ??= new JsonObject();
                        fields["proto"] = proto;
                        writer.WriteLine(fields.ToJsonString());
                        if (LogPackets) Console.WriteLine("[battle] sent " + fields.ToJsonString());
                    }
                    string accountSN = null, userName = null, line;
                    Send(GcHello);
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (LogPackets) Console.WriteLine("[battle] got " + line);
                        var packet = JsonNode.Parse(line).AsObject();
                        switch ((int)packet["proto"])
                        {
                            case CsCheckAuthReq:
                                accountSN = (string)packet["accountSN"];
                                userName = (string)packet["userName"];
                                Send(GcCheckAuthRes, new JsonObject { ["kReturnCode"] = AuthOk, ["szSvrMsg"] = "OK" });
                                break;
                            case CsJoinGameReq:
                                Send(GcJoinGameRes);
                                break;
                            case CsForceStartReq:
                                string ai;
                                lock (_rnd) ai = _aiNames[_rnd.Next(_aiNames.Length)];
                                Send(GcUserListNoti, new JsonObject
                                {
                                    ["userList"] = new JsonArray(
                                        new JsonObject { ["accountSN"] = accountSN, ["userName"] = userName },
                                        new JsonObject { ["accountSN"] = "AI_" + ai, ["userName"] = ai })
                                });
                                Send(GcStartMapLoadReq);
                                break;
                        }
                    }
                }
                catch (IOException) { }
            }
        }
    }
}
