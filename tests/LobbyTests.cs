/*
 * Checks the lobby screens of a player past stage 20: the home view, the page tabs and popups,
 * team editing, creature upgrades, gold bought with gems, renaming, settings and the test panels.
 * Lobby boots through GameBoot.Lobby with an optional setup on the server Account, then runs one
 * game second. Each test presses the game's own handlers and compares the client's User, the UI
 * texts and the server Account. Requests to the server are answered asynchronously, so their
 * results are awaited with RunUntil, while local refusals and popup changes are asserted straight
 * after the press.
 */
using System;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby: home screen, team page, creature upgrade, currencies, profile and settings, each
/// through the game's own classes against the server stand-in.
/// </summary>
public class LobbyTests
{
    /// <summary>
    /// Read from AccountManager on every access, so after a boot it returns the newly logged-in
    /// user.
    /// </summary>
    static User Me => AccountManager.CurrentUser;

    /// <summary>Logs a new player in, lets the test change its server account, and logs in again.</summary>
    static GameBoot Lobby(Action<Account> setup = null)
    {
        var boot = GameBoot.Lobby(20, setup);
        boot.Run(1f);
        return boot;
    }

    /// <summary>
    /// First throws when no list item has that name, so a wrong name fails the test right at the
    /// lookup.
    /// </summary>
    static UICreatureItem Item(string name) => UnityEngine.Object.FindObjectsOfType<UICreatureItem>().First(i => i.creatureName == name);

    [Fact]
    public void HomeShowsTheAccountAndCountsTheNextHeartDown()
    {
        // Three hearts, with the last heart time 100 seconds ago, so the home screen is counting
        // down to the next heart.
        using var boot = Lobby(a => { a.Gold = 250; a.Gems = 7; a.Hearts = 3; a.HeartTime = DateTime.UtcNow.AddSeconds(-100); });
        var home = LobbyStage.Instance;
        Assert.Equal(boot.Account.Name, home.userName.text);
        Assert.Equal("250", home.userGold.text);
        Assert.Equal("7", home.userGem.text);
        // The next stage is the cleared stage plus one: 20 + 1 = 21.
        Assert.Equal("Stage 21", home.nextPvEStage.text);
        Assert.Equal("3", home.lifeStatus.text);
        // Only the minutes are checked, so seconds that pass while frames run cannot make the test
        // fail.
        Assert.StartsWith("23m ", home.remainingTime.text);
        // Each creature pose holds exactly one child.
        Assert.All(home.goCreaturePoses, pose => Assert.Equal(1, pose.transform.childCount));
    }

    [Fact]
    public void TabsScrollThePagesAndBackClosesOnlyTheTopPopup()
    {
        using var boot = Lobby();
        UIPageTabs.Instance.pageTabs[1].OnTabPressed();
        // The comparison is exact: the scroll has to land on 1f/3f itself, not near it.
        Assert.True(boot.RunUntil(() => LobbyStage.Instance.scrollPage.HorizontalNormalizedPosition == 1f / 3f));

        LobbyStage.Instance.OnProfilePressed();
        Assert.Equal(Me.UserName + "'s profile", UnityEngine.Object.FindObjectOfType<ProfilePopup>().title.text);
        // HASPOPUP counts the open popups; Escape must close only the top one, lowering the count
        // by exactly one.
        int open = BasePopup.HASPOPUP;
        EngineLoop.PressKey(KeyCode.Escape);
        boot.Run(0.1f);
        Assert.False(ProfilePopup.IsOpen);
        Assert.Equal(open - 1, BasePopup.HASPOPUP);
    }

    [Fact]
    public void SwapAndEquipChangeTheTeamOnTheServerAndAnEquippedPickIsRefused()
    {
        using var boot = Lobby(a =>
        {
            a.Creatures.Add(new OwnedCreature { Name = "creature_owl", Count = 1 });
            // The axolotl's ActiveIdx 0 puts it out of the team, which leaves the third slot
            // showing "EMPTY".
            a.Creature("creature_axolotl").ActiveIdx = 0;
        });
        var slots = UIMyTeam.Instance.myTeams;
        Assert.Equal("EMPTY", slots[2].title.text);

        // Swap: the llama's slot, Swap, then the owl from the list, confirmed.
        slots[0].OnPressed();
        UnityEngine.Object.FindObjectOfType<ContextMenuPopup>().OnSwapPressed();
        Assert.True(SwapModePopup.IsOpen);
        Item("creature_owl").OnPressed();
        UnityEngine.Object.FindObjectOfType<SwapPopup>().OnOkPressed();
        // The owl takes ActiveIdx 1 and the llama drops to 0, which marks it as out of the team.
        Assert.True(boot.RunUntil(() => boot.Account.Creature("creature_owl").ActiveIdx == 1));
        Assert.Equal(0, boot.Account.Creature("creature_llama").ActiveIdx);
        Assert.Equal("Owl", slots[0].title.text);

        // The giraffe is in the team already: picking it for the owl's slot changes nothing.
        slots[0].OnPressed();
        UnityEngine.Object.FindObjectOfType<ContextMenuPopup>().OnSwapPressed();
        Item("creature_giraffe").OnPressed();
        Assert.Equal("You selected already equipped creature.", UnityEngine.Object.FindObjectOfType<SwapModePopup>().alert.text);
        // The refused pick leaves the team as it was, in the same order: owl, then giraffe.
        Assert.Equal(new[] { "creature_owl", "creature_giraffe" }, Me.GetTeams().Select(c => c.name));
        SwapModePopup.Close();

        // Equip: the empty slot, then the llama from the list.
        slots[2].OnEquipPressed();
        Item("creature_llama").OnPressed();
        // Any positive index means the llama is back in the team.
        Assert.True(boot.RunUntil(() => boot.Account.Creature("creature_llama").ActiveIdx > 0));
        Assert.Equal("Llama", slots[2].title.text);
    }

    [Fact]
    public void UpgradeSpendsCardsAndGoldThenTheStarBringsALevelUp()
    {
        // Two giraffe cards and Exp 99, so one upgrade's experience is what leads to the player's
        // level-up.
        using var boot = Lobby(a => { a.Creature("creature_giraffe").Count = 2; a.Exp = 99; });
        CreaturePopup.Open("creature_llama");
        CreaturePopup.OnFTUEUpgrade();
        boot.Run(1f);
        Assert.False(UpgradePopup.IsOpen);
        // With no cards to spend, pressing upgrade on the llama opens nothing and keeps it at
        // level 1.
        Assert.Equal(1, boot.Account.Creature("creature_llama").Level);

        CreaturePopup.Open("creature_giraffe");
        CreaturePopup.OnFTUEUpgrade();
        Assert.True(boot.RunUntil(() => UpgradePopup.IsOpen));
        // 2 cards and 5 gold paid; the level-up chest the server adds brings more of both.
        Assert.Equal((2, 100), (boot.Account.Creature("creature_giraffe").Level, boot.Account.Exp));
        Assert.Equal(boot.Account.Gold, Me.CurrentGold);
        boot.Run(3f);
        UpgradePopup.Close();
        Assert.True(boot.RunUntil(() => LevelUpPopup.IsOpen));
        // After the upgrade popup closes, the level-up popup shows player level 2 on both the
        // client and the server.
        Assert.Equal(2, Me.CurrentLv);
        Assert.Equal(boot.Account.Level, Me.CurrentLv);
    }

    [Fact]
    public void ShortGoldIsBoughtWithGemsAndWithoutGemsAWarningShows()
    {
        // Enough cards but no gold and no gems: the upgrade opens the gold offer priced at one
        // gem.
        using var boot = Lobby(a => { a.Creature("creature_giraffe").Count = 2; a.Gold = 0; a.Gems = 0; });
        CreaturePopup.Open("creature_giraffe");
        CreaturePopup.OnFTUEUpgrade();
        var currency = UnityEngine.Object.FindObjectOfType<CurrencyPopup>();
        Assert.True(CurrencyPopup.IsOpen);
        Assert.Equal("1<sprite name=gem>", currency.price.text);
        currency.OnBuyPressed();
        Assert.True(boot.RunUntil(() => WarningPopup.IsOpen));
        Assert.Equal("Not enough gems.", UnityEngine.Object.FindObjectOfType<WarningPopup>().msg.text);
        // The refused purchase leaves gold at 0 and the giraffe at level 1.
        Assert.Equal((0, 1), (boot.Account.Gold, boot.Account.Creature("creature_giraffe").Level));
        WarningPopup.Close();

        // Gems are only changed on the server; the client's figure catches up after the purchase
        // answer.
        boot.Account.Gems = 10;
        CreaturePopup.OnFTUEUpgrade();
        currency.OnBuyPressed();
        Assert.True(boot.RunUntil(() => UpgradePopup.IsOpen));
        // After the purchase and the upgrade: 15 gold, 10 - 1 = 9 gems, and the giraffe at level
        // 2.
        Assert.Equal((15, 9, 2), (boot.Account.Gold, boot.Account.Gems, boot.Account.Creature("creature_giraffe").Level));
        Assert.Equal(boot.Account.Gems, Me.CurrentGem);
    }

    [Fact]
    public void ATopLevelCreatureShowsMaxAndARefusedUpgradeCanBePressedAgain()
    {
        // Level 13 is a level with no next one; the giraffe's 20 cards and 1000 gold cover its
        // upgrade.
        using var boot = Lobby(a => { a.Creature("creature_llama").Level = 13; a.Creature("creature_giraffe").Count = 20; a.Gold = 1000; });
        var popup = UnityEngine.Object.FindObjectOfType<CreaturePopup>();
        CreaturePopup.Open("creature_llama");                   // no next level: the power-ups show as they are
        // A creature with no next level shows MAX in cyan in place of its card count.
        Assert.Equal("<color=#29F6FFFF>MAX</color>", popup.count.text);

        // The server refuses (the cards went meanwhile); once they are back the same press upgrades.
        CreaturePopup.Open("creature_giraffe");
        // The cards are taken away only on the server after the popup opened, so the client still
        // offers the upgrade and the server refuses it.
        boot.Account.Creature("creature_giraffe").Count = 0;
        CreaturePopup.OnFTUEUpgrade();
        Assert.True(boot.RunUntil(() => WarningPopup.IsOpen));
        WarningPopup.Close();
        boot.Account.Creature("creature_giraffe").Count = 20;
        CreaturePopup.OnFTUEUpgrade();
        // The same press works again once the cards are back, so a refusal leaves the upgrade
        // button usable.
        Assert.True(boot.RunUntil(() => UpgradePopup.IsOpen, 10f));
        Assert.Equal(2, boot.Account.Creature("creature_giraffe").Level);
    }

    [Fact]
    public void ResettingCreatureLevelsKeepsATeamOfTwo()
    {
        // The giraffe at level 3 and the axolotl out of the team, before all creature levels are
        // reset.
        using var boot = Lobby(a => { a.Creature("creature_giraffe").Level = 3; a.Creature("creature_axolotl").ActiveIdx = 0; });
        bool answered = false;
        // Calls the reset request directly; the callback only raises the flag the next line waits
        // on.
        ApiSender.Instance.P_USER_RESET_CREATURE_LEVEL(r => answered = true);
        Assert.True(boot.RunUntil(() => answered, 10f));
        // After the reset the team is still the llama and the giraffe, and the giraffe is back at
        // level 1.
        Assert.Equal(new[] { "creature_llama", "creature_giraffe" }, Me.GetTeams().Select(c => c.name));
        Assert.Equal(1, Me.GetCreature("creature_giraffe").level);
    }

    [Fact]
    public void RenameGoesToTheServerAndAnEmptyNameIsRefused()
    {
        using var boot = Lobby();
        var change = UnityEngine.Object.FindObjectOfType<ChangePopup>();
        string before = boot.Account.Name;
        LobbyStage.Instance.OnNamePressed();
        change.inputName.text = "";
        change.OnConfirmPressed();
        // An empty name is refused on the device: the warning is open at once and the server's
        // name is untouched.
        Assert.True(WarningPopup.IsOpen);
        Assert.Equal(before, boot.Account.Name);
        WarningPopup.Close();

        change.inputName.text = "Bramble";
        change.OnConfirmPressed();
        // The popup closes only once the server has answered, and then both the account and the
        // lobby show the new name.
        Assert.True(boot.RunUntil(() => !ChangePopup.IsOpen));
        Assert.Equal("Bramble", boot.Account.Name);
        Assert.Equal("Bramble", LobbyStage.Instance.userName.text);
    }

    [Fact]
    public void SettingsSwitchSoundAndMinimapAndResetWipesThePlayer()
    {
        using var boot = Lobby();
        long userId = Me.UserId;
        var settings = UnityEngine.Object.FindObjectOfType<SettingPopup>();
        LobbyStage.Instance.OnSettingPressed();
        settings.musicToggle.isOn = false;
        settings.OnMusicChanged();
        settings.minimap.isOn = true;
        settings.OnMinimapChanged();
        // After the handlers run, music is off in the audio manager and the minimap flag is 1 in
        // PlayerPrefs.
        Assert.Equal(0, AudioManager.Instance.MusicOn);
        Assert.Equal(1, PlayerPrefs.GetInt("ShowMinimap"));

        settings.OnResetPressed();
        // Reset removes the minimap key at once, before the game returns to the login scene.
        Assert.False(PlayerPrefs.HasKey("ShowMinimap"));
        Assert.True(boot.RunUntilScene("1.Login"));
        boot.Boot();                                    // the next start keeps the account
        Assert.True(boot.RunUntilScene("2.Lobby"));
        // The same UserId after the next boot shows that the account itself survived the reset.
        Assert.Equal(userId, Me.UserId);
    }

    [Fact]
    public void TestPanelClearStageMovesTheNextStageOn()
    {
        using var boot = Lobby();
        UnityEngine.Object.FindObjectOfType<PvETools>().OnClearStage();
        Assert.True(boot.RunUntil(() => LobbyStage.Instance.nextPvEStage.text == "Stage 22"));
        // Clearing through the test panel takes the server from stage 20 to 21, and the lobby then
        // shows "Stage 22".
        Assert.Equal(21, boot.Account.PveStage);
    }

    [Fact]
    public void TestHookListsTheStagesAndOpensOneInTestMode()
    {
        using var boot = Lobby();
        LobbyStage.Instance.OnTestPvEPressed();
        var rows = UnityEngine.Object.FindObjectsOfType<UINewPvEItem>();
        Assert.True(rows.Length > 20);
        rows[0].OnPressed();
        Assert.True(SelectPvEPopup.IsOpen);
        // The first row of the test list opens stage 1 in the stage popup.
        Assert.Equal(1, PvEData.Current.stage_no);
    }
}
