/*
 * Each test starts from GameBoot.Lobby at a given cleared stage and presses Battle. Started waits
 * until the versus screen is over and swaps are allowed. Swipe writes two board rows so that a
 * single downward swipe completes a row of nine gems of one colour. SwapRow then runs frames until
 * that swap has resolved or a result popup has opened. The heart tests compare the local user with
 * the server account, whose updates arrive later and are awaited with RunUntil.
 */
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
        // MatchStartSec > 0 marks the start of play; UserSwapable waits out the versus screen
        // before any swipe.
        Assert.True(boot.RunUntil(() => ZenbeVik.MatchStartSec > 0 && PlayStage.UserSwapable));
        return PlayStage.Instance;
    }

    /// <summary>A swap that lines up the bottom row in one colour (letters as PlayStage.SetRow).</summary>
    static void SwapRow(GameBoot boot, PlayStage stage, char gem)
    {
        Swipe(stage, gem);
        EngineLoop.RunFrame();
        // Either result popup or a swappable board means this swap and its cascades have finished.
        Assert.True(boot.RunUntil(() => ResultPvEPopup.IsOpen || ResultWinPopup.IsOpen || PlayStage.UserSwapable));
    }

    /// <summary>Red rows swapped until the match ends.</summary>
    static void SwapUntilResult(GameBoot boot, PlayStage stage)
    {
        // The cap of twenty swaps makes a match that never ends fail at the caller's assertion
        // instead of looping forever.
        for (int n = 0; n < 20 && !ResultPvEPopup.IsOpen && !ResultWinPopup.IsOpen; n++) SwapRow(boot, stage, 'R');
    }

    static void Swipe(PlayStage stage, char gem)
    {
        // Row 6 gets the gem at column 2, and row 7 gets it at columns 0–1 and 3–8; for 'R' that
        // is "RR.RRRRRR".
        stage.SetRow(6, ".." + gem);
        stage.SetRow(7, new string(gem, 2) + "." + new string(gem, 6));
        // Swiping the gem at (6,2) downward drops it into the gap, completing nine of one colour
        // on row 7.
        Player.Program.Swipe(6, 2, SWAP_DIRECTION.BOTTOM);
    }

    /// <summary>
    /// Returns the first loaded object of type T, or null if none is loaded.
    /// </summary>
    static T Popup<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    // Stages 7, 15 and 20 have no battle tutorial part, so the swaps are the player's.
    [Fact]
    public void AStageIsWonWithSwapsAndTheLobbyMovesOn()
    {
        // With stage 6 cleared, Battle plays stage 7.
        using var boot = GameBoot.Lobby(6);
        var stage = Battle(boot);
        Assert.Equal("Llama", stage.localChar.CurrentCreatureName);
        Assert.Equal(1000, stage.localChar.MaxHp);
        Assert.Equal(21, ZenbeVik.MovesLeft);
        // "GB"[n % 2] alternates green and blue rows, up to ten swaps.
        for (int n = 0; n < 10 && !ResultPvEPopup.IsOpen; n++) SwapRow(boot, stage, "GB"[n % 2]);
        Assert.True(ResultPvEPopup.IsOpen);
        // The local stage number moves at once, while the server account is awaited on the next
        // line.
        Assert.Equal(7, Me.PvEStageNo);
        Assert.True(boot.RunUntil(() => boot.Account.PveStage == 7));
        Popup<ResultPvEPopup>().OnNextPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => LobbyStage.Instance.nextPvEStage.text == "Stage 8"));
    }

    [Fact]
    public void ADamageStageIsWonByHittingTheBlobAndGivesItsCreature()
    {
        // With stage 14 cleared, Battle plays stage 15, a damage stage.
        using var boot = GameBoot.Lobby(14);
        var stage = Battle(boot);
        Assert.True(ZenbeVik.IsSeeSawSingle);
        var goal = UIController.Instance.GetObjectiveDamage();
        int left = int.Parse(goal.count.text);
        SwapRow(boot, stage, 'R');                       // the goal counts down by the damage dealt
        // The goal may drop by the damage dealt or by one less, so InRange accepts either value.
        Assert.InRange(left - int.Parse(goal.count.text), stage.localChar.TotalDamages - 1, stage.localChar.TotalDamages);
        SwapUntilResult(boot, stage);
        Assert.True(ResultPvEPopup.IsOpen);
        Assert.True(stage.oppChar.CurrentTotalHp < 500);
        Assert.True(boot.RunUntil(() => Me.GetCreature("creature_turtle") != null));
        Assert.Equal(15, Me.PvEStageNo);
        // After this win the account is back at 5 hearts; the loss test below ends at 4.
        Assert.Equal(5, boot.Account.Hearts);
    }

    [Fact]
    public void ABossDuelIsWonByKnockingTheBossOutAndShowsTheVersusResult()
    {
        // With stage 19 cleared, Battle plays stage 20, a duel, which ends in ResultWinPopup.
        using var boot = GameBoot.Lobby(19);
        var stage = Battle(boot);
        Assert.True(ZenbeVik.IsSeeSawDuel);
        SwapUntilResult(boot, stage);
        Assert.True(ResultWinPopup.IsOpen);
        Assert.Equal(0, stage.oppChar.CurrentTotalHp);
        Assert.True(boot.RunUntil(() => boot.Account.PveStage == 20));
    }

    [Fact]
    public void AnAbilityChargesAtItsTableValueAndFiresOnATap()
    {
        using var boot = GameBoot.Lobby(6);
        var stage = Battle(boot);
        PowerUpItem power = PowerUpController.Instance.powerUpItems[0];
        // The charge is set nine short of the table value, for example 30 becomes 21, so the
        // nine-gem row fills it exactly.
        power.charge = power.activeData.charge - 9;          // the row of nine gems of its colour makes up the rest
        // The power item's colour index picks a letter; index 3 gives 'R', and index 0 is '.' and
        // so gives no gem.
        SwapRow(boot, stage, ".PGRYBO"[power.itemColor]);
        Assert.NotNull(power.useItem);
        Node node = power.useItem.node;
        int score = stage.score;
        // Tapping the ability's node fires it; the wait ends once the board is swappable again and
        // the score has risen.
        Player.Program.Tap(node.i, node.j);
        Assert.True(boot.RunUntil(() => PlayStage.UserSwapable && stage.score > score));
        Assert.Null(power.useItem);
        Assert.False(ItemDef.IsAbility(node.item.type));
    }

    [Fact]
    public void AStageIsLostWhenItsMovesRunOut()
    {
        using var boot = GameBoot.Lobby(6);
        var stage = Battle(boot);
        // With one move left, the next swap is the stage's last.
        ZenbeVik.MovesLeft = 1; // the stage's last move
        SwapRow(boot, stage, 'R');
        Assert.True(ResultPvEPopup.IsOpen);
        int score = stage.score;
        Swipe(stage, 'G');                                   // after the result the board takes no swap
        boot.Run(2f);
        // Moves and score are compared together as a tuple; both must be unchanged after the
        // result.
        Assert.Equal((0, score), (ZenbeVik.MovesLeft, stage.score));
        Assert.True(Popup<ResultPvEPopup>().goTryAgainButton.activeSelf);
        Assert.False(Popup<ResultPvEPopup>().goNextButton.activeSelf);
        Assert.False(Popup<ResultPvEPopup>().winText.gameObject.activeInHierarchy);
        Assert.Equal(6, Me.PvEStageNo);
        // The local heart drops to 4 only when the server's reply arrives, so this waits for it.
        Assert.True(boot.RunUntil(() => Me.Heart == 4));
        Assert.Equal(4, boot.Account.Hearts);
    }

    [Fact]
    public void QuittingAStartedStageCostsItsHeart()
    {
        using var boot = GameBoot.Lobby(6);
        var stage = Battle(boot);
        SwapRow(boot, stage, 'R');
        UIController.Instance.OnPausePressed();
        Assert.True(ZenbeVik.MatchPaused);
        int moves = ZenbeVik.MovesLeft, score = stage.score;
        // The board stays frozen while paused, so neither moves nor score change over two seconds.
        Swipe(stage, 'G');                                   // paused: the board takes no swap
        boot.Run(2f);
        Assert.Equal((moves, score), (ZenbeVik.MovesLeft, stage.score));
        Popup<PausePopup>().OnQuitPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        // After a move has been made, quitting leaves the heart spent: 5 at the start becomes 4.
        Assert.Equal(4, boot.Account.Hearts);
    }

    [Fact]
    public void QuittingBeforeTheFirstMoveGivesTheHeartBack()
    {
        using var boot = GameBoot.Lobby(6);
        Battle(boot);
        // Starting the stage has already taken one heart, 5 down to 4, before any move.
        Assert.Equal(4, boot.Account.Hearts);
        UIController.Instance.OnPausePressed();
        Popup<PausePopup>().OnQuitPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        // Quitting before the first move restores the heart, and the server account returns to 5.
        Assert.True(boot.RunUntil(() => boot.Account.Hearts == 5));
    }

    [Fact]
    public void AHeartSpentOfflineStaysSpentAfterTheNextLogin()
    {
        using var boot = GameBoot.Lobby(6);
        // Both the engine's reachability and CheckInternet are set offline, so the heart is spent
        // only locally.
        Application.internetReachability = NetworkReachability.NotReachable;
        CheckInternet.SetOffLine();
        Battle(boot);
        Assert.Equal(4, Me.Heart);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // Logging in again online must keep 4 on both sides and must not restore the server's
        // count.
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.Equal(4, boot.Account.Hearts);
        Assert.Equal(4, Me.Heart);
    }

    [Fact]
    public void ARestoreWithoutAStartedStageGivesNoHeartBack()
    {
        using var boot = GameBoot.Lobby(6, a => a.Hearts = 4);
        bool replied = false;
        // No stage was started, so the restore reply leaves the hearts at 4.
        ApiSender.Instance.P_USER_RESTORE_PVE_STAGE(recv => replied = true);
        Assert.True(boot.RunUntil(() => replied));
        Assert.Equal(4, boot.Account.Hearts);
    }

    [Fact]
    public void WithNoHeartsBattleOpensLifeRefill()
    {
        // HeartTime is set to now, so no refill time has passed and the count stays at zero.
        using var boot = GameBoot.Lobby(6, a => { a.Hearts = 0; a.HeartTime = DateTime.UtcNow; });
        LobbyStage.Instance.OnPvEPressed();
        Popup<SelectPvEPopup>().OnBattlePressed();
        Assert.True(boot.RunUntil(() => LifeRefillPopup.IsOpen));
        // Battle stops at LifeRefillPopup and never leaves the lobby.
        Assert.Equal("2.Lobby", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
