/*
 * Plays the PvP duel end to end against the AI board and checks the results on the server's
 * Account and in the lobby. Lobby sets BattlePort to 1 and then boots a player past stage 20 with
 * the given wins and medals. PlayUntilResult runs frames until the result popup opens, with or
 * without forcing a winning swap, and BackToLobby presses that popup's lobby button and waits for
 * the lobby. The offline tests switch both the engine's reachability and CheckInternet off, then
 * boot again to show the held result reaching the server later.
 */
using Xunit;

/// <summary>The duel against the AI's board: a loss, a win with its rewards in the lobby, and a qualifying round.</summary>
public class DuelTests
{
    /// <summary>A player past the tutorial in the lobby; the battle server is down, so Battle falls back to the AI.</summary>
    static GameBoot Lobby(int pvpWins, int medals)
    {
        // ClearGameStatics empties only lists and dictionaries, so this int field keeps its value
        // across boots within the test process.
        Player.Scenes.BattlePort = 1;
        return GameBoot.Lobby(20, a => { a.PvpWin = pvpWins; a.Medals = medals; });
    }

    /// <summary>The player's moves, as fast as the board takes them: a swap that lines up two rows of five.</summary>
    static bool PlayUntilResult(GameBoot boot, bool play)
    {
        return boot.RunUntil(() =>
        {
            var stage = PlayStage.Instance;
            // Moves only when asked to play, when the board has settled and when the player may
            // swap; otherwise each round just runs frames, so the AI wins.
            if (play && stage.IsMatchEnd && PlayStage.UserSwapable)
            {
                // Row 7 "RRGRR" and row 6 "GGRGG": swapping (6,2) with the node below trades its R
                // for the G, giving row 6 "GGGGG" and row 7 "RRRRR".
                stage.SetRow(7, "RRGRR");
                stage.SetRow(6, "GGRGG");
                Player.Program.Swipe(6, 2, SWAP_DIRECTION.BOTTOM);
            }
            // The same popup ends both a loss and a win; a duel has up to 120 real seconds to
            // reach it.
            return ResultWinPopup.IsOpen;
        }, 120f);
    }

    static void BackToLobby(GameBoot boot)
    {
        // Three game seconds pass before the lobby button is pressed, and six more after the lobby
        // scene is active.
        boot.Run(3f);
        UnityEngine.Object.FindObjectOfType<ResultWinPopup>().OnLobbyPressed();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        boot.Run(6f);
    }

    [Fact]
    public void AnIdlePlayerLosesTheAIDuel()
    {
        using var boot = Lobby(5, 0);
        LobbyStage.Instance.OnBattlePressed();
        Assert.True(boot.RunUntilScene("3.Play", 60f));
        // With 5 earlier wins the mode is plain PVP; the qualifying test, with 0 wins, gets
        // PVP_QUALIFY.
        Assert.Equal(PLAY_TYPE.PVP, ZenbeVik.CurrentMode);
        Assert.True(PlayUntilResult(boot, false));
        Assert.Equal(0, PlayStage.Instance.localChar.CurrentTotalHp);
        // The server records the loss within 10 real seconds of the end.
        Assert.True(boot.RunUntil(() => boot.Account.PvpLoss == 1, 10f));
    }

    [Fact]
    public void ALossPlayedOfflineIsSentWhenOnlineAgain()
    {
        using var boot = Lobby(5, 0);
        // Both the engine's reachability and the game's own CheckInternet state are set offline
        // before the duel.
        UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.NotReachable;
        CheckInternet.SetOffLine();
        LobbyStage.Instance.OnBattlePressed();
        Assert.True(boot.RunUntilScene("3.Play", 60f));
        Assert.True(PlayUntilResult(boot, false));
        boot.Run(2f);
        // The loss is held on the device as one uncommitted result, and the server's loss count
        // stays 0.
        Assert.Single(AccountManager.CurrentUser.UnCommitedPvPResults.List);
        Assert.Equal(0, boot.Account.PvpLoss);
        UnityEngine.Application.internetReachability = UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork;
        // A new boot with the network back sends the held result, which empties the list.
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => boot.Account.PvpLoss == 1 && AccountManager.CurrentUser.UnCommitedPvPResults.List.Count == 0, 10f));
    }

    [Fact]
    public void AWinPlayedOfflineAndSentLaterEarnsNoBonusGoldOrChest()
    {
        using var boot = Lobby(5, 290);
        int gold = boot.Account.Gold;
        // A won result is queued straight into the list without playing, then sent by the next
        // boot.
        AccountManager.CurrentUser.AddUnCommitedPvP(true, 0, 0, 20, 0);
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => boot.Account.PvpWin == 6, 10f));
        // A win sent late leaves the server's gold unchanged and fills no chest slot.
        Assert.Equal(gold, boot.Account.Gold);
        Assert.All(boot.Account.Chests, Assert.Null);
    }

    [Fact]
    public void AWonDuelBringsMedalsGoldAndAChestToTheLobby()
    {
        // 290 medals, so the win's medals take the player to at least 300.
        using var boot = Lobby(5, 290);
        int gold = boot.Account.Gold;
        // Marks the lobby tutorial for stage 20 as done, so the lobby after the duel does not open
        // that tutorial.
        SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_FTUE_LOBBY_STAGE, 20), 1);
        LobbyStage.Instance.OnBattlePressed();
        Assert.True(boot.RunUntilScene("3.Play", 60f));
        Assert.True(PlayUntilResult(boot, true));
        Assert.True(boot.RunUntil(() => boot.Account.PvpWin == 6, 10f));
        Assert.True(boot.Account.Medals >= 300);      // arena tier 2
        Assert.True(boot.Account.Gold > gold);
        BackToLobby(boot);
        UnityEngine.Object.FindObjectOfType<FTUEStep>().OnContinued(); // the arena tutorial, then the new tier
        Assert.True(boot.RunUntil(() => PvPPopup.IsOpen, 5f));
        PvPPopup.Close();
        Assert.Equal(boot.Account.Medals, AccountManager.CurrentUser.CurrentMedal);
        // Both pending collect counts are back to 0 once the lobby has shown the rewards.
        Assert.True(UICollectPvP.AddChests == 0 && UICollectPvP.AddGolds == 0);
        // The top bars roll up to the server's values, written with thousands separators, so 1234
        // reads "1,234".
        Assert.True(boot.RunUntil(() => UITopGold.Instance.userGold.text == boot.Account.Gold.ToString("#,0"), 10f));
        Assert.True(boot.RunUntil(() => UITopMedal.Instance.userMedal.text == boot.Account.Medals.ToString("#,0"), 10f));
        Assert.NotNull(AccountManager.CurrentUser.GetChest(System.Array.FindIndex(boot.Account.Chests, c => c != null)));

        // Two medal gains within one roll add up.
        var top = UITopMedal.Instance;
        top.AddMedal(5);
        boot.Run(0.5f);
        top.AddMedal(3);
        boot.Run(2f);
        // A second AddMedal while the first is still rolling adds to it: 5 + 3 shows as the
        // server's medals plus 8.
        Assert.Equal((boot.Account.Medals + 8).ToString("#,0"), top.userMedal.text);
    }

    [Fact]
    public void AWonQualifyingRoundMovesTheBar()
    {
        // With no wins the duel is a qualifying round, which starts at part 0.
        using var boot = Lobby(0, 0);
        Assert.Equal(0, QualifyRound.Current.partIndex);
        SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_FTUE_LOBBY_STAGE, 20), 1);
        LobbyStage.Instance.OnBattlePressed();
        Assert.True(boot.RunUntilScene("3.Play", 60f));
        Assert.Equal(PLAY_TYPE.PVP_QUALIFY, ZenbeVik.CurrentMode);
        Assert.True(PlayUntilResult(boot, true));
        Assert.True(boot.RunUntil(() => boot.Account.PvpWin == 1, 10f));
        BackToLobby(boot);
        Assert.Equal(1, QualifyRound.Current.partIndex);
        Assert.Equal("1/5", LobbyStage.Instance.qrStatus.text);
        // The won chest leads into the gacha tutorial, which replaces the lobby's greeting.
        Assert.Equal(FTUEStepGroup.Gacha, UnityEngine.Object.FindObjectOfType<FTUEStep>().group);
        Assert.False(GreetingPopup.IsOpen);
    }

    [Fact]
    public void AfterTheLastQualifyingRoundTheBarLeavesWithItsTexts()
    {
        using var boot = Lobby(0, 0);
        SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_FTUE_LOBBY_STAGE, 20), 1);
        for (int i = 1; i <= 5; i++)
        {
            // Each result comes from the test panel, and the loop waits until the server's win
            // count equals i, so the five results arrive one at a time.
            UnityEngine.Object.FindObjectOfType<PvPTools>().OnResultPvP();
            Assert.True(boot.RunUntil(() => boot.Account.PvpWin == i, 10f));
        }
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        var lobby = LobbyStage.Instance;
        // After a new boot the bar reads "5/5" and its object is hidden, and the status text is
        // then not active in the hierarchy either.
        Assert.True(boot.RunUntil(() => lobby.qrStatus.text == "5/5" && !lobby.goQualifyRound.activeSelf, 10f));
        Assert.False(lobby.qrStatus.gameObject.activeInHierarchy);
    }
}
