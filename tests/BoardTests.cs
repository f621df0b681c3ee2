using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board's rules on a live "3.Play" board (the player's scene table), cells set before each rule.
/// Letters: P purple, G green, R red, Y yellow, B blue, O orange (PlayStage.SetRow).
/// </summary>
public class BoardTests
{
    // No line and no move anywhere; each test writes the cells its rule needs over it.
    static readonly string[] NoMove = { "PGRYBOPGR", "YBOPGRYBO", "PGRYBOPGR", "YBOPGRYBO", "PGRYBOPGR", "YBOPGRYBO", "PGRYBOPGR", "YBOPGRYBO" };

    static PlayStage Board(params string[] rows)
    {
        EngineLoop.Reset();
        System.Environment.SetEnvironmentVariable("GAME_PREFS_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "board-tests"));
        Time.timeScale = 10f;
        _ = AccountManager.Instance; // a new player: quests (sweep, bomb) not unlocked yet
        var c = Configure.Instance;
        c.swapTime = 0.2f; c.destroyTime = 0.2f; c.dropTime = 0.1f; c.changingTime = 0.2f; c.scoreItem = 10; c.hintDelay = 5f;
        ZenbeVik.SetMode(PLAY_TYPE.PVP);
        Player.Scenes.Build("3.Play");
        var stage = PlayStage.Instance;
        EngineLoop.RunFrame();
        Assert.True(EngineLoop.RunUntil(() => PlayStage.UserSwapable, 20f)); // the versus screen has closed
        Random.InitState(7);
        for (int i = 0; i < stage.rows; i++) stage.SetRow(i, i < rows.Length ? rows[i] : NoMove[i]);
        return stage;
    }

    static void Settle(PlayStage stage)
    {
        EngineLoop.RunFrame();
        Assert.True(EngineLoop.RunUntil(() => PlayStage.UserSwapable, 20f));
    }

    static Item At(PlayStage stage, int i, int j) => stage.GetNode(i, j).item;

    static string Row(PlayStage stage, int i) => new string(stage.RowItems(i, 0).Select(n => ".PGRYBO"[n.item.color]).ToArray());

    static bool NoHole(PlayStage stage) =>
        Enumerable.Range(0, stage.rows * stage.cols).All(k => At(stage, k / stage.cols, k % stage.cols) != null);

    [Fact]
    public void ASwapThatMakesALineClearsItDropsAndRefills()
    {
        var stage = Board(NoMove[0], "YBPOGRYBO", "PPYRBOPGR");
        Player.Program.Swipe(1, 2, SWAP_DIRECTION.BOTTOM);
        Settle(stage);
        Assert.Equal(30, stage.score);
        Assert.True(NoHole(stage));
        Assert.Equal(ITEM_TYPE.GEM_SOLAR, At(stage, 2, 0).type); // row 1's yellow fell a row
    }

    [Fact]
    public void ASwapThatMakesNoLineSwapsBackAndCostsNothing()
    {
        var stage = Board();
        ZenbeVik.LimitType = LIMIT_TYPE.TURN; ZenbeVik.MovesLeft = 20;
        Item item = At(stage, 0, 0);
        Player.Program.Swipe(0, 0, SWAP_DIRECTION.RIGHT);
        Settle(stage);
        Assert.Same(item, At(stage, 0, 0));
        Assert.Equal(20, ZenbeVik.MovesLeft);
        Assert.Equal(0, stage.score);
    }

    [Fact]
    public void FourInALineMakesAColumnGemThatClearsItsColumnWhenFired()
    {
        var stage = Board(NoMove[0], NoMove[1], "GGRGBOPGR", "YBGPGRYBO");
        Player.Program.Swipe(2, 2, SWAP_DIRECTION.BOTTOM);
        Settle(stage);
        Item gem = stage.ColumnItems(0, 2).Select(n => n.item).Concat(stage.RowItems(2, 0).Select(n => n.item)).First(x => x.IsRowPowerGem() || x.IsColPowerGem());
        Assert.Equal(ITEM_TYPE.GEM_LIFE_COL, gem.type); // a vertical swap gives a column gem
        int score = stage.score;
        gem.DestroyItem();
        Settle(stage);
        Assert.True(stage.score - score >= stage.rows * 10); // its whole column went
        Assert.True(NoHole(stage));
    }

    [Fact]
    public void FiveInALineMakesARainbowThatClearsAColourWithAGem()
    {
        var stage = Board(NoMove[0], NoMove[1], "GGRGGOPBR", "YBGPBRYOO");
        Player.Program.Swipe(2, 2, SWAP_DIRECTION.BOTTOM);
        Settle(stage);
        Item rainbow = At(stage, 2, 2);
        Assert.Equal(ITEM_TYPE.GEM_RAINBOW, rainbow.type);
        int color = At(stage, 3, 2).color;
        int count = stage.RowItems(0, 0).Concat(Enumerable.Range(1, stage.rows - 1).SelectMany(i => stage.RowItems(i, 0)))
            .Count(n => n.item.color == color && ItemDef.IsRainbowBreakable(n.item.type));
        int score = stage.score;
        Player.Program.Swipe(2, 2, SWAP_DIRECTION.BOTTOM);
        Settle(stage);
        Assert.True(stage.score - score >= 10 * (count + 1)); // every gem of that colour and the rainbow
        Assert.DoesNotContain(ITEM_TYPE.GEM_RAINBOW, new[] { At(stage, 2, 2).type, At(stage, 3, 2).type });
        Assert.True(NoHole(stage));
    }

    [Fact]
    public void AnLOrTMakesABomb()
    {
        var stage = Board(NoMove[0], "YBORRBRBO", "PGRYBRPGR");
        Player.Program.Swipe(1, 6, SWAP_DIRECTION.LEFT);
        Settle(stage);
        Assert.Contains(Enumerable.Range(0, stage.rows * stage.cols).Select(k => At(stage, k / stage.cols, k % stage.cols)), x => x.type == ITEM_TYPE.GEM_WARMTH_BOMB);
    }

    [Fact]
    public void AnObstacleAndAnHPBlockTakeTheirHit()
    {
        var stage = Board(NoMove[0], "YBPOGRYBO", "PPYRBOPGR");
        stage.GetNode(2, 0).ChangeItem(ITEM_TYPE.OBSTACLE_CLOUD);
        stage.GetNode(3, 1).ChangeItem(ITEM_TYPE.OBSTACLE_FREEZE);
        stage.GetNode(2, 1).AddHP(HP_TYPE.HP_2);
        Player.Program.Swipe(1, 2, SWAP_DIRECTION.BOTTOM);
        Settle(stage);
        Assert.Null(stage.GetNode(2, 0).obstacle);
        Assert.False(At(stage, 3, 1).IsObstacleFreeze());
        Assert.Equal(HP_TYPE.HP_1, stage.GetNode(2, 1).hp.type);
    }

    [Fact]
    public void TheOpponentBoardCountsBothArmsOfAnLAndFoldsACheerAfterASecond()
    {
        Board();
        // The opponent's board: a green L with its corner at (2,0), two greens down and two across.
        var ai = OpponentStage.Instance;
        string[] rows = { "GPRYBOPGR", "GBOPGRYBO", "GGGYBOPGR", "YBOPGRYBO" };
        for (int i = 0; i < rows.Length; i++)
            for (int j = 0; j < ai.cols; j++)
                ai.GetNode(i, j).ChangeItem(ItemDef.GetGem(".PGRYBO".IndexOf(rows[i][j])));
        Assert.Equal(5, ai.GetNode(2, 0).FindMatches().Count);
        ai.GetNode(2, 0).ChangeItem(ItemDef.GetGem(1));
        Assert.Equal(5, ai.GetNode(2, 0).PredictMatches(ai.GetNode(0, 7).item)); // a green swapped into the corner

        // A long cascade's cheer closes itself after a second, so the next one shows again.
        InspiringPopup.Open(0);
        Assert.True(EngineLoop.RunUntil(() => !InspiringPopup.IsOpen, 3f));
        InspiringPopup.Open(1);
        Assert.True(InspiringPopup.IsOpen);
    }

    [Fact]
    public void ABoardWithoutAMoveReshuffles()
    {
        var stage = Board();
        stage.FindMatches();
        Settle(stage);
        Assert.Contains(Enumerable.Range(0, stage.rows), i => Row(stage, i) != NoMove[i]);
        Assert.Equal(0, stage.score);
    }
}
