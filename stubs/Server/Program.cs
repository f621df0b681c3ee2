// The game server stand-in: command line entry (--port N --data DIR --version X --battle-port N), runs until killed.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8600, battlePort = -1;
            string data = null, version = "1.0.0";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--version": version = args[i + 1]; break;
                    case "--battle-port": battlePort = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("usage: Server [--port N] [--data DIR] [--version X] [--battle-port N]"); return 2;
                }
            }
            data ??= FindData(AppContext.BaseDirectory) ?? FindData(Directory.GetCurrentDirectory());
            if (data == null) { Console.Error.WriteLine("src/Resources/Data not found: pass --data DIR"); return 2; }
            var server = GameServer.Start(port, data, version);
            server.LogRequests = true;
            Console.WriteLine($"game server stand-in on http://127.0.0.1:{server.Port}/ (data {data}, version {version})");
            if (battlePort >= 0)
            {
                var battle = BattleServer.Start(battlePort, data);
                battle.LogPackets = true;
                Console.WriteLine($"battle server stand-in on 127.0.0.1:{battle.Port}");
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        // The src/Resources/Data folder (or a Resources/Data copy) in the folder or one of its parents.
        static string FindData(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                foreach (var sub in new[] { "src/Resources/Data", "Resources/Data" })
                    if (Directory.Exists(Path.Combine(d.FullName, sub))) return Path.Combine(d.FullName, sub);
            return null;
        }
    }
}
