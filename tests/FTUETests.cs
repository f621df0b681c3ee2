using System;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial as a new player meets it: a battle part, naming the player, a lobby part and the
/// gacha and arena groups, each through FTUEPopup, FTUEPart and FTUEStep against the server stand-in.
/// </summary>
public class FTUETests
{
    static User Me => AccountManager.CurrentUser;

    /// <summary>The open step (each step's bubble is its own tap target).</summary>
    static FTUEStep Step => UnityEngine.Object.FindObjectOfType<FTUEStep>();

    /// <summary>Taps the open step and returns the next one's stepNo (0: none open).</summary>
    static int Tap(GameBoot boot)
    {
        Step.OnContinued();
        boot.Run(0.2f);
        return Step == null ? 0 : Step.stepNo;
    }

    /// <summary>A later start does not ask again: the part is done, and the lobby greets.</summary>
    static void RestartOpensNoStep(GameBoot boot)
    {
        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        Assert.True(boot.RunUntil(() => GreetingPopup.IsOpen));
        Assert.Null(Step);
    }

    [Fact]
    public void Stage1TutorialLocksTheBoardAndPlaysItsScriptedSwap()
    {
        using var boot = new GameBoot();
        Assert.True(boot.RunUntil(() => Step != null));
        var stage = PlayStage.Instance;
        Assert.Equal((1, 1), (FTUEPopup.CURRENTPART, Step.stepNo));
        Assert.True(stage.lockSwap);
        Assert.Equal(2, Tap(boot));
        Assert.Equal(3, Tap(boot));
        Assert.True(stage.goFTUEMask.activeSelf);
        UnityEngine.Random.InitState(1);               // the refill's colours: the swap settles after step 5, before the row is in
        Assert.Equal(4, Tap(boot));                    // closing step 3 swaps (1,5) right: the stage's three greens
        Assert.False(stage.goFTUEMask.activeSelf);
        Assert.False(PlayStage.UserSwapable);
        boot.Run(0.2f);                                // steps 4 and 5 tapped quickly, 0.4 s after step 3
        Step.OnContinued();
        boot.Run(0.05f);
        Assert.Equal(5, Step.stepNo);
        Step.OnContinued();                            // step 5 shows the match UI: one objective row, the stage's own
        Assert.True(boot.RunUntil(() => PlayStage.UserSwapable));
        var ui = UIController.Instance;
        Assert.True(boot.RunUntil(() => ui.collections.Count == 1, 5f));
        boot.Run(2f);
        Assert.Equal(3, stage.colorScores[2]);
        Assert.Single(ui.collections);
        Assert.Equal(1, ui.goCollection.transform.childCount);
        Assert.Equal("10", ui.GetObjective(0).count.text);
        Assert.False(stage.IsLevelCompleted());
        Assert.True(ui.movesText.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The guard sits on its node and the ice on its gem; the scripted swap's line is next to the
    /// stage's marked one, so the obstacle objective (the stage's first) counts down.
    /// </summary>
    [Theory]
    [InlineData(8, "Guard", 6, 3, ITEM_TYPE.OBSTACLE_GUARD)]
    [InlineData(14, "Ice", 6, 2, ITEM_TYPE.OBSTACLE_FREEZE)]
    public void ObstacleTutorialShowsItsObstacleAndTheScriptedSwapClearsOne(int part, string title, int i, int j, ITEM_TYPE type)
    {
        using var boot = GameBoot.Lobby(part - 1);
        LobbyStage.Instance.OnPvEPressed();
        UnityEngine.Object.FindObjectOfType<SelectPvEPopup>().OnBattlePressed();
        Assert.True(boot.RunUntil(() => Step != null && FTUEPopup.CURRENTPART == part));
        var node = PlayStage.Instance.GetNode(i, j);
        Assert.Equal(type, (node.obstacle ?? node.item.obstacle).obstacle);
        var objective = UIController.Instance.GetObjective(0);
        int count = int.Parse(objective.count.text);
        Assert.Equal(2, Tap(boot));
        Assert.True(ObstaclePopup.IsOpen);
        Assert.Equal(title, UnityEngine.Object.FindObjectOfType<ObstaclePopup>().title.text);
        UnityEngine.Object.FindObjectOfType<ObstaclePopup>().OnClosePressed();
        boot.Run(0.2f);
        Assert.Equal(3, Step.stepNo);
        Assert.Equal(0, Tap(boot));                    // closing step 3 plays the scripted swap
        Assert.True(boot.RunUntil(() => PlayStage.Instance.score > 0 && PlayStage.Instance.IsMatchEnd));
        Assert.Null(node.obstacle ?? node.item.obstacle);
        Assert.True(int.Parse(objective.count.text) < count);
    }

    [Fact]
    public void NamingTakesTheTypedNameTheGeneratedOneOrKeepsTheStepOpen()
    {
        using var boot = GameBoot.Lobby(1);
        Assert.True(boot.RunUntil(() => Step != null));
        var field = Step.GetComponent<FTUEChangeName>().inputAccount;
        string generated = field.placeholder.GetComponent<UnityEngine.UI.Text>().text;
        // Typed before the field's 16-character limit applies: the step checks it too.
        field.text = "ABCDEFGHIJKLMNOPQ";
        Step.OnSetPlayerNamePressed();
        Assert.True(WarningPopup.IsOpen);
        Assert.Equal(1, Step.stepNo);
        WarningPopup.Close();
        field.text = "";
        Step.OnSetPlayerNamePressed();
        Assert.True(boot.RunUntil(() => Step.stepNo == 2));
        Assert.Equal(generated, boot.Account.Name);
        Assert.Equal(generated, LobbyStage.Instance.userName.text);
        Assert.Equal(3, Tap(boot));
        Assert.True(SelectPvEPopup.IsOpen);
        Step.OnContinued();                             // the battle button: stage 2 and its own tutorial
        Assert.True(boot.RunUntilScene("3.Play"));
        Assert.True(boot.RunUntil(() => Step != null && FTUEPopup.CURRENTPART == 2));

        RestartOpensNoStep(boot);
    }

    [Fact]
    public void Stage5LobbyPartRevealsTheAxolotlAndResumesPastItself()
    {
        using var boot = GameBoot.Lobby(5);
        Assert.True(boot.RunUntil(() => Step != null && LobbyNewCreaturePopup.IsOpen));
        Assert.Equal((5, 1), (FTUEPopup.CURRENTPART, Step.stepNo));
        var reveal = UnityEngine.Object.FindObjectOfType<LobbyNewCreaturePopup>();
        Assert.True(boot.RunUntil(() => reveal.goClose.activeSelf));   // the reveal ends with its text and close button
        reveal.OnTabPressed();                          // the text's typing completes
        reveal.OnTabPressed();
        Assert.False(LobbyNewCreaturePopup.IsOpen);
        Assert.Equal(2, Step.stepNo);
        for (int no = 3; no <= 6; no++) Assert.Equal(no, Tap(boot));
        Assert.Equal(0, Tap(boot));
        Assert.Equal(1, SecurityPlayerPrefs.GetInt("SPROUTS_FTUE_LOBBY_STAGE_5", 0));
        RestartOpensNoStep(boot);
    }

    [Fact]
    public void FirstWonChestLeadsTheGachaTutorialAndTheArenaGroupRunsOnce()
    {
        using var boot = GameBoot.Lobby(21, a => a.Chests[0] = new SlotChest { RowId = 1, Name = "item_gacha_small", TierBonus = 1 });
        boot.Run(1f);
        UICollectPvP.AddChests = 1;
        UICollectPvP.Collect();
        Assert.True(boot.RunUntil(() => Step != null));  // once the chest has landed
        Assert.Equal((FTUEStepGroup.Gacha, 1), (Step.group, Step.stepNo));
        Assert.Equal(2, Tap(boot));
        Assert.True(ChestInfoPopup.IsOpen);
        Assert.Equal(3, Tap(boot));                     // Unlock
        Assert.True(boot.RunUntil(() => Me.GetChest(0).unlocking));
        Assert.Equal(4, Tap(boot));
        Assert.Equal(0, Tap(boot));
        Assert.True(Me.HasFTUEGacha);

        FTUEPopup.ReloadOnArena();
        bool closed = false;
        Assert.True(FTUEPopup.Open(FTUEStepGroup.Arena, ok => closed = ok));
        Assert.Equal(0, Tap(boot));
        Assert.True(closed && Me.HasFTUEArena);

        boot.Boot();
        Assert.True(boot.RunUntilScene("2.Lobby"));
        FTUEPopup.ReloadOnGacha();
        FTUEPopup.ReloadOnArena();
        Assert.False(FTUEPopup.Open(FTUEStepGroup.Arena, ok => { }));
        Assert.Null(Step);
    }

    [Fact]
    public void Stage54TutorialShowsTheStormOnABoardThatHoldsStorms()
    {
        using var boot = GameBoot.Lobby(53);
        LobbyStage.Instance.OnPvEPressed();
        UnityEngine.Object.FindObjectOfType<SelectPvEPopup>().OnBattlePressed();
        Assert.True(boot.RunUntil(() => Step != null && FTUEPopup.CURRENTPART == 54));
        Assert.True(ObstaclePopup.IsOpen);
        Assert.Equal("Storm", UnityEngine.Object.FindObjectOfType<ObstaclePopup>().title.text);
        int storms = 0;
        for (int i = 0; i < PlayStage.Instance.rows; i++)
            for (int j = 0; j < PlayStage.Instance.cols; j++)
                if (PlayStage.Instance.GetNode(i, j).obstacle?.obstacle == ITEM_TYPE.OBSTACLE_STORM) storms++;
        Assert.Equal(20, storms);
    }
}
