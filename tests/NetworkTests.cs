using Server;
using Xunit;

/// <summary>The lobby's Battle button to "3.Play": matchmaking on the battle server stand-in, or the AI fallback.</summary>
public class NetworkTests
{
    /// <summary>A player past the tutorial and the qualifying rounds, in the lobby.</summary>
    static GameBoot Lobby(int battlePort)
    {
        Player.Scenes.BattlePort = (ushort)battlePort;
        var boot = new GameBoot();
        Assert.True(boot.RunUntilScene("3.Play"));
        boot.Account.PveStage = 1;
        boot.Account.PvpWin = 5;
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.False(QualifyRound.IsAvailable);
        return boot;
    }

    [Fact]
    public void BattleMatchesOnTheBattleServerAndLoadsThePvPStage()
    {
        var battle = BattleServer.Start(0, GameBoot.DataDir);
        try
        {
            using var boot = Lobby(battle.Port);
            SceneSingleton<LobbyStage>.Instance.OnBattlePressed();
            Assert.True(boot.RunUntil(() => JoinPopup.IsOpen, 10f));
            Assert.True(NetworkManager.IsConnected);
            Assert.True(boot.RunUntilScene("3.Play"));
            Assert.Equal(PLAY_TYPE.PVP, ZenbeVik.CurrentMode);
            Assert.Contains("\"" + AccountManager.LastEnemyName + "\"", System.IO.File.ReadAllText(GameBoot.DataDir + "/ai_name.json"));
        }
        finally { battle.Stop(); }
    }

    [Fact]
    public void WithTheBattleServerDownTheAIDuelStartsAfterTheThreshold()
    {
        using var boot = Lobby(FreePort());
        SceneSingleton<LobbyStage>.Instance.OnBattlePressed();
        Assert.False(NetworkManager.IsConnected);
        Assert.True(JoinPopup.IsOpen);
        boot.Run(PvPData.Current.ai_threshold - 1);
        Assert.Equal("2.Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(boot.RunUntilScene("3.Play"));
        Assert.Equal(PLAY_TYPE.PVP, ZenbeVik.CurrentMode);
    }

    static int FreePort()
    {
        var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        l.Start();
        int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
