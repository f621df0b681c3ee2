using System;
using System.Reflection;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Chest slots, the star and level-up chests, the chest opening, the shop and the life refill, each
/// through the game's own classes against the server stand-in.
/// </summary>
public class ChestShopTests
{
    /// <summary>
    /// Read from AccountManager on every access, so after a new boot it returns the user logged in
    /// by that boot, not one held from before.
    /// </summary>
    static User Me => AccountManager.CurrentUser;

    /// <summary>Logs a new player in, lets the test change its server account, and logs in again.</summary>
    static GameBoot Lobby(Action<Account> setup)
    {
        // GameBoot.Lobby sets PveStage to 20 before setup runs, so a setup that assigns PveStage
        // overrides it.
        var boot = GameBoot.Lobby(20, setup);
        // One game second (a quarter of a real second at TimeScale 4) lets the lobby's first
        // frames run before the test reads or presses its widgets.
        boot.Run(1f);
        return boot;
    }

    /// <summary>A tap on the chest, through its own touch handler.</summary>
    static readonly MethodInfo Tap = typeof(UIChest).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// Returns a new instance on each call, so two slots filled from it never share one object, and
    /// changing UnlockStart on one leaves the other as it was.
    /// </summary>
    static SlotChest Small() => new SlotChest { RowId = 1, Name = "item_gacha_small", TierBonus = 1 };

    /// <summary>Taps the chest until the rewards list opens, then closes it (back to the lobby).</summary>
    static void OpenAll(GameBoot boot)
    {
        // Asserts rather than waits: the caller must already have run frames until GachaStage is
        // open.
        Assert.True(GachaStage.IsOpen);
        Assert.True(boot.RunUntil(() =>
        {
            // Only one action is taken per round: an open new-creature popup is closed first, and
            // the chest is tapped only once nothing covers it.
            if (NewCreaturePopup.IsOpen) NewCreaturePopup.Close();
            else Tap.Invoke(GachaStage.Instance.chestButton, null);
            boot.Run(0.2f);
            // The loop ends as soon as the rewards list is open, or fails after 60 real seconds.
            return GachaPopup.IsOpen;
        }, 60f));
        GachaPopup.Close();
        // Closing the rewards list must also have closed GachaStage, which is what returns the
        // player to the lobby.
        Assert.False(GachaStage.IsOpen);
    }

    [Fact]
    public void UnlockChestThenOpenWhenTimeIsUp()
    {
        using var boot = Lobby(a => { a.Chests[0] = Small(); });
        // Opens the info popup for slot 0 in the unlockable state; Unlock sends the request, and
        // the client's unlocking flag is set only once the answer has arrived.
        ChestInfoPopup.Open(0, UIGachaButtonState.UNCLOCKABLE);
        ChestInfoPopup.Unlock();
        Assert.True(boot.RunUntil(() => Me.GetChest(0).unlocking));
        Assert.True(Me.HasCurrentUnlocking);

        // The half hour passes: on the server and on this device's clock.
        boot.Account.Chests[0].UnlockStart -= TimeSpan.FromSeconds(1801);
        Me.GetChest(0).unlockedTime -= TimeSpan.FromSeconds(1801);
        UnityEventManager.TriggerEvent("ReloadGacha");
        // The button only turns available after the ReloadGacha event has made the client check
        // the chest again.
        Assert.True(boot.RunUntil(() => Me.GetChest(0).available));
        int gems = Me.CurrentGem;
        LobbyStage.Instance.gachaButtons[0].OnGachaPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        Assert.Null(Me.GetChest(0));
        // Opening an unlocked chest costs nothing: the gem total grows only by the gems the chest
        // itself held.
        Assert.Equal(gems + Me.openGachaGem, Me.CurrentGem);
        Assert.Equal(boot.Account.Gems, Me.CurrentGem);
        OpenAll(boot);
    }

    [Fact]
    public void OpenChestNowForGems()
    {
        // Slot 0's unlock started just now, and slot 1 is then shown in the LOCKED state, the one
        // priced in gems.
        using var boot = Lobby(a => { a.Gems = 10; a.Chests[0] = Small(); a.Chests[1] = Small(); a.Chests[0].UnlockStart = DateTime.UtcNow; });
        ChestInfoPopup.Open(1, UIGachaButtonState.LOCKED);
        Assert.Equal("3<sprite name=\"gem\">", Popup<ChestInfoPopup>().price.text);
        Popup<ChestInfoPopup>().OnOpenPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        Assert.Null(Me.GetChest(1));
        // 10 gems minus the 3-gem price gives 7, once the chest's own gems are taken back out.
        Assert.Equal(7, Me.CurrentGem - Me.openGachaGem);
        Assert.Equal(boot.Account.Gems, Me.CurrentGem);
    }

    [Fact]
    public void OpenChestWithoutEnoughGemsIsRefused()
    {
        // Two gems is one short of the 3-gem price.
        using var boot = Lobby(a => { a.Gems = 2; a.Chests[0] = Small(); a.Chests[1] = Small(); a.Chests[0].UnlockStart = DateTime.UtcNow; });
        ChestInfoPopup.Open(1, UIGachaButtonState.LOCKED);
        Assert.Equal(Color.red, Popup<ChestInfoPopup>().price.color);
        Popup<ChestInfoPopup>().OnOpenPressed();
        // One game second without any change shows the refusal: the chest stays in slot 1, the
        // server still holds 2 gems and no opening starts.
        boot.Run(1f);
        Assert.NotNull(Me.GetChest(1));
        Assert.Equal(2, boot.Account.Gems);
        Assert.False(GachaStage.IsOpen);
    }

    [Fact]
    public void StarChestOpensAtTenStars()
    {
        // Ten cleared stages show the star counter full at 10/10.
        using var boot = Lobby(a => a.PveStage = 10);
        Assert.Equal("10/10", UITopStar.Instance.gachaRemain.text);
        boot.Run(1f);
        UITopStar.Instance.OnGachaPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        // The server counts one star reward taken, and the counter starts again from 0/10.
        Assert.Equal(1, boot.Account.PveRewardCnt);
        Assert.Equal("0/10", UITopStar.Instance.gachaRemain.text);
        OpenAll(boot);
        // With the counter at 0/10 the same button opens the progress popup instead of a chest.
        UITopStar.Instance.OnGachaPressed();
        Assert.True(PVEProgressPopup.IsOpen);
    }

    [Fact]
    public void LevelUpChestOpens()
    {
        using var boot = Lobby(a => { });
        LevelUpPopup.Open("item_gacha_medium");
        Popup<LevelUpPopup>().OnGachaPressed();
        // Asserted without running any frames, so this press opens GachaStage and closes
        // LevelUpPopup within the same call.
        Assert.True(GachaStage.IsOpen);
        Assert.False(LevelUpPopup.IsOpen);
    }

    [Fact]
    public void ShopChestForGemsOpens()
    {
        using var boot = Lobby(a => { a.Gems = 100; });
        int gold = Me.CurrentGold;
        ShopItemInfoPopup.OpenChest("item_gacha_small", Me.PvpTier);
        Popup<ShopItemInfoPopup>().OnBuyPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        // 100 gems minus the small chest's 30-gem price leaves 70, not counting the gems found in
        // the chest.
        Assert.Equal(70, Me.CurrentGem - Me.openGachaGem);
        Assert.Equal(gold + Me.openGachaGold, Me.CurrentGold);
        OpenAll(boot);
        Assert.True(LobbyStage.Instance.goContent.activeSelf);
    }

    [Fact]
    public void AChestsCardsFillTheBarOnFromTheCardsOwned()
    {
        // Every creature starts at level 6 with 10 cards, so the won creature already owns cards
        // that count toward its next level.
        using var boot = Lobby(a => { a.Gems = 100; a.Creatures.ForEach(c => { c.Level = 6; c.Count = 10; }); });
        ShopItemInfoPopup.OpenChest("item_gacha_small", Me.PvpTier);
        Popup<ShopItemInfoPopup>().OnBuyPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        GachaCreature won = Me.openGachaCreatures[0];
        // The number of cards the won creature's next level needs, at the level it had when the
        // chest was opened.
        int cost = UpgradeData.GetNextCostCard(won.level);
        var stage = GachaStage.Instance;
        // Starts at a full bar and keeps the lowest fill seen while the won creature's bar is
        // shown.
        float least = 1f;
        // The bar counts for the won creature only while it is visible and the name text shows
        // that creature's title.
        bool Counting() => stage.activeProgress.gameObject.activeSelf && stage.txtCreatureName.text == won.title;
        Assert.True(boot.RunUntil(() =>
        {
            if (Counting()) least = Math.Min(least, stage.activeProgress.fillAmount);
            else if (stage.AvailableGacha()) Tap.Invoke(stage.chestButton, null);
            return Counting() && stage.upgradeCount.text == string.Format("{0}/{1}", won.totalCount + won.getCount, cost);
        }));
        Assert.Equal((float)(won.totalCount + won.getCount) / cost, stage.activeProgress.fillAmount, 3);
        // The bar never dropped below the owned share (10/20 = 0.5 in the example, less 0.001 for
        // rounding), so it fills up from the owned cards and not from zero.
        Assert.True(least >= (float)won.totalCount / cost - 0.001f);
    }

    [Fact]
    public void GoldForGems()
    {
        using var boot = Lobby(a => { a.Gems = 50; a.Gold = 100; });
        ShopItem("item_gold_1").OnPressed();
        Popup<ShopItemInfoPopup>().OnBuyPressed();
        // The gold pack turns 100 gold into 1100, and its price takes 50 gems down to 30.
        Assert.True(boot.RunUntil(() => Me.CurrentGold == 1100));
        Assert.Equal(30, Me.CurrentGem);
        Assert.Equal(1100, boot.Account.Gold);
    }

    [Fact]
    public void HeartsRefilledForGems()
    {
        using var boot = Lobby(a => { a.Gems = 60; a.Hearts = 1; });
        LifeRefillPopup.Open();
        Popup<LifeRefillPopup>().OnBuyPressed();
        // One heart becomes 5 and the server's gems fall from 60 to 10.
        Assert.True(boot.RunUntil(() => Me.Heart == 5));
        Assert.Equal(10, boot.Account.Gems);
    }

    [Fact]
    public void InAppGemsAndStarterPackUnpaidGrantNothing()
    {
        using var boot = Lobby(a => { a.PveStage = 15; a.Gems = 10; });
        Assert.Equal("$1.99", ShopItem("com.sprouts.game.gems1").gemPrice.text);
        ShopItem("com.sprouts.game.gems1").OnPressed();
        // The in-app gem item was pressed with no paid receipt, so the starter pack that follows
        // must not grant anything either.
        PackagePopup.Open();
        Assert.Equal("$4.99", Popup<PackagePopup>().price.text);
        Popup<PackagePopup>().OnBuyPressed();
        boot.Run(1f);
        Assert.Equal(10, Me.CurrentGem);
        Assert.Equal(10, boot.Account.Gems);
        // BuyPackageNo stays 0, so the server has not recorded the starter pack as bought.
        Assert.Equal(0, boot.Account.BuyPackageNo);
        Assert.False(GachaStage.IsOpen);
    }

    [Fact]
    public void PaidStarterPackRewardsArrive()
    {
        using var boot = Lobby(a => { a.PveStage = 15; a.Gems = 10; a.Gold = 100; });
        Store.Billing.SetPaid("receipt-1");
        // The same receipt is marked paid on the store side and on the server, so both sides
        // accept the purchase.
        boot.Server.MarkPaid("receipt-1");
        PackagePopup.Open();
        Popup<PackagePopup>().OnBuyPressed();
        Assert.True(boot.RunUntil(() => GachaStage.IsOpen));
        // Starter pack contents: 10 + 100 gems, 100 + 5000 gold, 10 giraffe cards, and
        // BuyPackageNo moves up to 1.
        Assert.Equal(110, Me.CurrentGem);
        Assert.Equal(5100, Me.CurrentGold);
        Assert.Equal(10, Me.GetCreature("creature_giraffe").count);
        Assert.Equal(1, Me.BuyPackageNo);
        OpenAll(boot);
    }

    [Fact]
    public void PaidGemsArrive()
    {
        using var boot = Lobby(a => { a.Gems = 10; });
        Store.Billing.SetPaid("receipt-2");
        boot.Server.MarkPaid("receipt-2");
        ShopItem("com.sprouts.game.gems1").OnPressed();
        Assert.True(boot.RunUntil(() => Me.CurrentGem == 110));
        Assert.Equal(110, boot.Account.Gems);
    }

    [Fact]
    public void APaidPurchaseWithTheServerDownShowsTheConnectionLostUntilOnlineAgain()
    {
        using var boot = Lobby(a => { a.Gems = 10; });
        // The server is stopped before the purchase, so nothing answers at the server address.
        boot.StopServer();
        Store.Billing.SetPaid("receipt-3");
        ShopItem("com.sprouts.game.gems1").OnPressed();
        var icon = UICheckInternet.Instance.icon;
        Assert.True(boot.RunUntil(() => icon.enabled, 10f));
        Assert.True(DG.Tweening.DOTween.IsTweening(icon));
        Assert.Equal(10, Me.CurrentGem);
        // SetOnline stops the icon's tween at once: no frames run before the check.
        CheckInternet.SetOnline();
        Assert.False(DG.Tweening.DOTween.IsTweening(icon));
    }

    /// <summary>
    /// Looks the object up again on every call, so each press reaches the popup instance that is
    /// currently in the scene.
    /// </summary>
    static T Popup<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Array.Find returns null when no shop item has that name, so a wrong name fails at the call
    /// on the result.
    /// </summary>
    static UIShopItem ShopItem(string name) => Array.Find(UnityEngine.Object.FindObjectsOfType<UIShopItem>(), r => r.shopItemName == name);
}
