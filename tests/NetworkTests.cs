/*
 * Both tests set the battle port before booting into the lobby, then press Battle. One runs a real
 * BattleServer and stops it in finally, even when an assertion fails. The other points at a free
 * port with no listener, so the connection fails and the AI duel starts once ai_threshold seconds
 * have passed.
 */
using Server;
using Xunit;

/// <summary>The lobby's Battle button to "3.Play": matchmaking on the battle server stand-in, or the AI fallback.</summary>
public class NetworkTests
{
    /// <summary>A player past the tutorial and the qualifying rounds, in the lobby.</summary>
    static GameBoot Lobby(int battlePort)
    {
        // This must be set before the boot so that the lobby's Battle button connects to this
        // port.
        Player.Scenes.BattlePort = (ushort)battlePort;
        // Five PvP wins put the player past the qualifying rounds, which the next line confirms.
        var boot = GameBoot.Lobby(1, a => a.PvpWin = 5);
        Assert.False(QualifyRound.IsAvailable);
        return boot;
    }

    [Fact]
    public void BattleMatchesOnTheBattleServerAndLoadsThePvPStage()
    {
        // The server's actual port is read back from battle.Port and handed to the lobby.
        var battle = BattleServer.Start(0, GameBoot.DataDir);
        try
        {
            using var boot = Lobby(battle.Port);
            LobbyStage.Instance.OnBattlePressed();
            Assert.True(boot.RunUntil(() => JoinPopup.IsOpen, 10f));
            Assert.True(NetworkManager.IsConnected);
            Assert.True(boot.RunUntilScene("3.Play"));
            Assert.Equal(PLAY_TYPE.PVP, ZenbeVik.CurrentMode);
        }
        finally { battle.Stop(); }
    }

    [Fact]
    public void WithTheBattleServerDownTheAIDuelStartsAfterTheThreshold()
    {
        // FreePort yields a port that nothing listens on, so matchmaking cannot connect.
        using var boot = Lobby(GameBoot.FreePort());
        LobbyStage.Instance.OnBattlePressed();
        Assert.False(NetworkManager.IsConnected);
        Assert.True(JoinPopup.IsOpen);
        // This runs one second short of the threshold; with a threshold of 10, that is 9 seconds,
        // and the scene must still be the lobby.
        boot.Run(PvPData.Current.ai_threshold - 1);
        Assert.Equal("2.Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(boot.RunUntilScene("3.Play"));
        Assert.Equal(PLAY_TYPE.PVP, ZenbeVik.CurrentMode);
    }
}
