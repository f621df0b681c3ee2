/*
 * Lobby boots a player who has cleared stage 20, then gives the server account the listed quests
 * and 100 gems before the second login. The tests read each quest slot's row through Rows and
 * drive progress with QuestManager, a shop chest or a claim. Locale changes, console capture and
 * offline reachability are all restored so that later tests see normal state.
 */
using System;
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

/// <summary>Daily quests: the quest page, progress and the claim, through the game's own classes.</summary>
public class QuestTests
{
    static User Me => AccountManager.CurrentUser;

    /// <summary>
    /// A player past stage 20 (duel unlocked, so quests count) logs in to the lobby; then the server
    /// account gets these quests and 100 gems, and the player logs in again.
    /// </summary>
    static GameBoot Lobby(params int[] questIds)
    {
        var boot = GameBoot.Lobby(20, a =>
        {
            // Each quest gets MapId 50 plus its slot index: the first slot is 50 and the second is
            // 51.
            a.Quests = questIds.Select((q, i) => new DailyQuest { QId = q, MapId = 50 + i, Issued = DateTime.UtcNow }).ToList();
            a.QuestIssue = DateTime.UtcNow;
            a.Gems = 100;
        });
        // One second of frames lets the quest page load its slots from the server.
        boot.Run(1f);
        return boot;
    }

    static UIQuestItem[] Rows => UIQuests.Instance.questItems;

    [Fact]
    public void OfflineAnExpiredEmptySlotAsksOnceAndStops()
    {
        // Lobby(6) skips the quest setup, so when offline the slots come only from local data,
        // which holds none.
        using var boot = GameBoot.Lobby(6);             // nothing saved its quests: offline the slots are empty and long expired
        boot.StopServer();
        Application.internetReachability = NetworkReachability.NotReachable;
        boot.Boot();
        bool lobby = boot.RunUntilScene("2.Lobby");
        boot.Run(2f);
        // A row still invoking UpdateTimer is still asking for a quest; zero rows means the empty
        // slot asked once and stopped.
        int asking = Rows.Count(r => r.IsInvoking("UpdateTimer"));
        // Reachability is restored before the assertions so that a failure cannot leave later
        // tests offline.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(lobby);
        Assert.Equal(0, asking);
    }

    [Fact]
    public void QuestPageShowsEachSlotAndTheCountdownOfAnEmptyOne()
    {
        using var boot = Lobby(109, 102);
        // Two quests fill slots 0 and 1; slot 2 stays empty and counts down from the issue time,
        // which was just set.
        Assert.Equal(new[] { "0/5", "0/3" }, Rows.Take(2).Select(r => r.status.text));
        Assert.Equal(new[] { "x100", "x100" }, Rows.Take(2).Select(r => r.amount.text));
        Assert.True(Rows[2].goEmpty.activeSelf);
        Assert.Equal("5Hr 59Min", Rows[2].remainTime.text);
        Assert.Equal(2, UIQuests.BadgeCount);
        // The badge on the tab with index 3 shows the same count of 2.
        Assert.Equal("2", UIPageTabs.Instance.pageTabs.First(t => t.tabIndex == 3).badgeCount.text);
    }

    [Fact]
    public void QuestsSavedUnderOneLocaleLoadUnderAnother()
    {
        // The current culture is saved here and put back in finally, so later tests run under it.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            using var boot = Lobby(109);
            QuestManager.Instance.Complete(109);       // saves the quests and their issue date
            DateTime issued = QuestManager.Instance.IssueDate;
            // Loading the quests under a different date and number format must still give the same
            // issue day and 1/5 progress.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            boot.Boot();
            Assert.True(boot.RunUntilScene("2.Lobby"));
            boot.Run(1f);
            Assert.Equal(issued.Date, QuestManager.Instance.IssueDate.Date);
            Assert.Equal("1/5", Rows[0].status.text);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void OpeningAShopChestMovesQuest102ForwardAndSavesIt()
    {
        using var boot = Lobby(102);
        // Buying a small chest counts toward quest 102's goal of three.
        ShopItemInfoPopup.OpenChest("item_gacha_small", Me.PvpTier);
        UnityEngine.Object.FindObjectOfType<ShopItemInfoPopup>().OnBuyPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));

        // Scrolling to page 3, the quest tab, reloads the rows that the next line reads.
        UnityEventManager.TriggerIntEvent("PageScroll", 3);
        Assert.True(boot.RunUntil(() => Rows[0].status.text == "1/3"));
        // The saved quest data must already hold the new progress.
        Assert.Contains("\"complete\":1", SecurityPlayerPrefs.GetString("SPROUTS_QUESTS", ""));
    }

    [Fact]
    public void ClaimGrantsTheRewardOnceThenTheSlotRefills()
    {
        using var boot = Lobby(103, 100);
        // Three completions bring quest 103 to its goal, so its slot shows "Collect!".
        for (int i = 0; i < 3; i++) QuestManager.Instance.Complete(103);
        UIQuests.Instance.Reload();
        Assert.Equal("Collect!", Rows[0].status.text);
        // Moving the issue time back six hours makes the empty slot due for a refill.
        boot.Account.QuestIssue -= TimeSpan.FromHours(6);
        int gems = Me.CurrentGem;

        // Server requests are written to the console, which is captured and restored in finally.
        boot.Server.LogRequests = true;
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try
        {
            // Pressing claim twice must send one claim, grant one reward of 5 gems and match the
            // server's count.
            Rows[0].OnClaimPressed();
            Rows[0].OnClaimPressed();
            Assert.True(boot.RunUntil(() => QuestManager.Instance.CurrentQuests.All(q => !q.IsEmpty) && Rows[2].goActive.activeSelf));
            boot.Run(1.5f);
        }
        finally { Console.SetOut(stdout); }

        // Exactly one logged line starts with this command prefix, however many times claim was
        // pressed.
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("[server] cmd 2502 "));
        Assert.Equal(gems + 5, Me.CurrentGem);
        Assert.Equal(boot.Account.Gems, Me.CurrentGem);
        Assert.Equal(Me.CurrentGem.ToString(), UITopGem.Instance.userGem.text);
        // The claimed quest in map 50 is gone, and the server again holds three quests once the
        // slots refill.
        Assert.DoesNotContain(QuestManager.Instance.CurrentQuests, q => q.mapId == 50);
        Assert.Equal(3, boot.Account.Quests.Count);
    }
}
