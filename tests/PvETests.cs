using System;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// A PvE stage from the lobby to its result: the match start, swaps, the win and the loss, pause and
/// quit, and the hearts, against the server stand-in.
/// </summary>
public class PvETests
{
    static User Me => AccountManager.CurrentUser;

    /// <summary>A player past stage `cleared`, in the lobby.</summary>
    static GameBoot Lobby(int cleared, Action<Account> setup = null)
    {
        var boot = new GameBoot();
        Assert.True(boot.RunUntil(() => boot.Account != null));
        boot.Account.PveStage = cleared;
        setup?.Invoke(boot.Account);
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        return boot;
    }

    /// <summary>The lobby's next stage, Battle, and the match until play starts (after the versus screen).</summary>
    static PlayStage Battle(GameBoot boot)
    {
        LobbyStage.Instance.OnPvEPressed();
        UnityEngine.Object.FindObjectOfType<SelectPvEPopup>().OnBattlePressed();
        return Started(boot);
    }

    static PlayStage Started(GameBoot boot)
    {
        Assert.True(boot.RunUntilScene("3.Play"));
        Assert.True(boot.RunUntil(() => ZenbeVik.MatchStartSec > 0 && PlayStage.UserSwapable));
        return PlayStage.Instance;
    }

    /// <summary>A swap that lines up the bottom row in one colour (letters as PlayStage.SetRow).</summary>
    static void SwapRow(GameBoot boot, PlayStage stage, char gem)
    {
        stage.SetRow(6, ".." + gem);
        stage.SetRow(7, new string(gem, 2) + "." + new string(gem, 6));
        stage.OnDoSwapItem(6, 2, SWAP_DIRECTION.BOTTOM);
        EngineLoop.RunFrame();
        Assert.True(boot.RunUntil(() => ResultPvEPopup.IsOpen || ResultWinPopup.IsOpen || PlayStage.UserSwapable));
    }

    static T Popup<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    [Fact]
    public void ANewPlayerWinsStage1WithSwapsAndTheLobbyMovesOn()
    {
        using var boot = new GameBoot();
        var stage = Started(boot);
        Assert.Equal("Llama", stage.localChar.CurrentCreatureName);
        Assert.Equal(1000, stage.localChar.MaxHp);
        Assert.Equal(20, ZenbeVik.MovesLeft);
        for (int n = 0; n < 5 && !ResultPvEPopup.IsOpen; n++) SwapRow(boot, stage, 'G');
        Assert.True(ResultPvEPopup.IsOpen);
        Assert.Equal(1, Me.PvEStageNo);
        Assert.True(boot.RunUntil(() => boot.Account.PveStage == 1));
        Popup<ResultPvEPopup>().OnNextPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => LobbyStage.Instance.nextPvEStage.text == "Stage 2"));
    }

    [Fact]
    public void ADamageStageIsWonByHittingTheBlobAndGivesItsCreature()
    {
        using var boot = Lobby(4);
        var stage = Battle(boot);
        Assert.True(ZenbeVik.IsSeeSawSingle);
        for (int n = 0; n < 12 && !ResultPvEPopup.IsOpen; n++) SwapRow(boot, stage, 'R');
        Assert.True(ResultPvEPopup.IsOpen);
        Assert.True(stage.oppChar.CurrentTotalHp < 500);
        Assert.True(boot.RunUntil(() => Me.GetCreature("creature_fox") != null));
        Assert.Equal(5, Me.PvEStageNo);
        Assert.Equal(5, boot.Account.Hearts);
    }

    [Fact]
    public void AStageIsLostWhenItsMovesRunOut()
    {
        using var boot = Lobby(1);
        var stage = Battle(boot);
        ZenbeVik.MovesLeft = 1; // the stage's last move
        SwapRow(boot, stage, 'R');
        Assert.True(ResultPvEPopup.IsOpen);
        Assert.True(Popup<ResultPvEPopup>().goTryAgainButton.activeSelf);
        Assert.False(Popup<ResultPvEPopup>().goNextButton.activeSelf);
        Assert.Equal(1, Me.PvEStageNo);
        Assert.True(boot.RunUntil(() => Me.Heart == 4));
        Assert.Equal(4, boot.Account.Hearts);
    }

    [Fact]
    public void QuittingAStartedStageCostsItsHeart()
    {
        using var boot = Lobby(1);
        var stage = Battle(boot);
        SwapRow(boot, stage, 'R');
        SceneSingleton<UIController>.Instance.OnPausePressed();
        Assert.True(ZenbeVik.MatchPaused);
        Popup<PausePopup>().OnQuitPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.Equal(4, boot.Account.Hearts);
    }

    [Fact]
    public void QuittingBeforeTheFirstMoveGivesTheHeartBack()
    {
        using var boot = Lobby(1);
        Battle(boot);
        Assert.Equal(4, boot.Account.Hearts);
        SceneSingleton<UIController>.Instance.OnPausePressed();
        Popup<PausePopup>().OnQuitPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => boot.Account.Hearts == 5));
    }

    [Fact]
    public void WithNoHeartsBattleOpensLifeRefill()
    {
        using var boot = Lobby(1, a => { a.Hearts = 0; a.HeartTime = DateTime.UtcNow; });
        LobbyStage.Instance.OnPvEPressed();
        Popup<SelectPvEPopup>().OnBattlePressed();
        Assert.True(boot.RunUntil(() => LifeRefillPopup.IsOpen));
        Assert.Equal("2.Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
