using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The shared boot for tests: the server stand-in in-process on a free port, the start's settings
/// pointed at it, PlayerPrefs in a new temp folder, the engine reset and the game booted the way
/// the player does (player/Scenes.cs). Time runs TimeScale times faster than real time.
/// </summary>
public sealed class GameBoot : IDisposable
{
    public const float TimeScale = 4f;
    public static string DataDir => Path.Combine(AppContext.BaseDirectory, "Resources", "Data");

    public GameServer Server { get; private set; }
    public string PrefsDir { get; }

    /// <param name="server">false: nothing answers at the server address (the server is down).</param>
    /// <param name="serverVersion">The version the server announces in version.json.</param>
    /// <param name="prefsDir">An existing PlayerPrefs folder (a known player); default a new one.</param>
    public GameBoot(bool server = true, string serverVersion = "1.0.0", string clientVersion = "1.0.0", string prefsDir = null)
    {
        PrefsDir = prefsDir ?? Directory.CreateTempSubdirectory("game-prefs-").FullName;
        if (server) Server = GameServer.Start(0, DataDir, serverVersion);
        Boot(clientVersion);
    }

    /// <summary>
    /// A new player logs in, its server account is set past stage `cleared` (and by setup), and it logs
    /// in again: a player in the lobby.
    /// </summary>
    public static GameBoot Lobby(int cleared, Action<Account> setup = null)
    {
        var boot = new GameBoot();
        Assert.True(boot.RunUntil(() => boot.Account != null));
        boot.Account.PveStage = cleared;
        setup?.Invoke(boot.Account);
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        return boot;
    }

    /// <summary>Resets the engine and boots the game again, with the same server and PlayerPrefs folder.</summary>
    public void Boot(string clientVersion = "1.0.0")
    {
        Environment.SetEnvironmentVariable("GAME_PREFS_DIR", PrefsDir);
        Player.Scenes.ServerUrl = "http://127.0.0.1:" + (Server != null ? Server.Port : FreePort());
        EngineLoop.Reset();
        ClearGameStatics();
        Time.timeScale = TimeScale;
        Player.Scenes.Boot(clientVersion);
    }

    /// <summary>
    /// A started app has the game's static collections (tables, event listeners) empty, as they are
    /// declared: emptied here, since every boot in the test process reloads them.
    /// </summary>
    static void ClearGameStatics()
    {
        foreach (var type in typeof(InitManager).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsLiteral) continue;
                object value = field.GetValue(null);
                if (value is IList list && !list.IsFixedSize) list.Clear();
                else if (value is IDictionary map) map.Clear();
            }
        }
    }

    /// <summary>Runs frames until done() holds; false after timeoutSeconds of real time.</summary>
    public bool RunUntil(Func<bool> done, float timeoutSeconds = 30f)
    {
        Time.timeScale = TimeScale;
        return EngineLoop.RunUntil(done, timeoutSeconds);
    }

    /// <summary>Runs frames for this many game seconds.</summary>
    public void Run(float gameSeconds)
    {
        Time.timeScale = TimeScale;
        EngineLoop.Run(gameSeconds / TimeScale);
    }

    /// <summary>Runs until login has moved to "2.Lobby" or "3.Play"; false on a timeout.</summary>
    public bool RunUntilScene(string scene, float timeoutSeconds = 30f)
    {
        return RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene, timeoutSeconds);
    }

    /// <summary>The server's account of this player (after login).</summary>
    public Account Account => Server?.FindByNpsn(NPA.NPAccount.Instance.GuestId);

    public void StopServer()
    {
        Server?.Stop();
        Server = null;
    }

    /// <summary>Stops the server and leaves the engine and the game's statics empty for the next test.</summary>
    public void Dispose()
    {
        StopServer();
        EngineLoop.Reset();
        ClearGameStatics();
        BasePopup.HASPOPUP = 0;
    }

    public static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
