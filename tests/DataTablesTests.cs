using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Loads the shipped tables once, in InitManager.LoadData's order, each through its own Init.
/// </summary>
public class DataTablesFixture
{
    public DataTablesFixture()
    {
        var inits = new List<KeyValuePair<string, Action<TextAsset>>> {
            new("localizations", LocalizationData.Init), new("powerup items", PowerUpData.Init),
            new("attacks", AttackData.Init), new("xp", ExpData.Init), new("quests", QuestData.Init),
            new("upgrades", UpgradeData.Init), new("modifiers", ModifierData.Init), new("chests", ChestData.Init),
            new("obstacles", ObstacleData.Init), new("objectives", ObjectiveData.Init), new("item_shop", ShopData.Init),
            new("pvp", PvPData.Init), new("pve_map", PvEMapData.Init), new("greetings", GreetingData.Init),
        };
        foreach (var init in inits)
            init.Value(Resources.Load<TextAsset>("Data/" + init.Key));
        EloData.Init();
    }
}

public class DataTablesTests : IClassFixture<DataTablesFixture>
{
    public DataTablesTests(DataTablesFixture tables) { }

    [Fact]
    public void PowerUpsAndAttacksResolve()
    {
        Assert.Equal(100, PowerUpData.Get("pu_bomb_3").type);
        Assert.Equal("Bomb", PowerUpData.Get("pu_bomb_3").Title);
        Assert.Equal("PU_COL", PowerUpData.GetByType(136).title);
        Assert.Equal(3, AttackData.GetTimers((AttackSpecial)1));
    }

    [Fact]
    public void ShopQuestAndUpgradeCostsResolve()
    {
        Assert.Equal(50, ShopData.Get("item_life_refill").sale_price);
        Assert.NotNull(ShopData.Get("item_fill_max_heart"));
        foreach (var name in new[] { "item_gacha_small", "item_gacha_medium", "item_gacha_large" })
            for (int tier = 1; tier <= 5; tier++)
                Assert.Equal(name, ChestData.Get(ShopData.Get(name).name, tier).name);
        Assert.Equal(100000, UpgradeData.GetNextCostGold(12));
        Assert.Equal(UpgradeData.GetNextCostCard(12), UpgradeData.GetNextCostCard(13));
        Assert.Equal("Use 5 Sweep power gems", QuestData.Get(109).Desc);
        Assert.Equal(5, QuestData.Get(103).gem_reward);
        Assert.Equal(0.5f, ExpData.GetProgress(1, 50));
        Assert.Equal(10, ModifierData.Get("mod_speed").variable);
    }

    [Fact]
    public void ArenaTiersResolve()
    {
        Assert.Same(PvPData.GetAll()[0], PvPData.Current);
        Assert.Equal("Sky Arena", PvPData.Get(100 + 5).ArenaTitle);
        Assert.Equal(20, EloData.GetMedal(1000, 1000, true));
    }

    [Fact]
    public void StageGoalsMapsAndGreetingsResolve()
    {
        Assert.Equal(ITEM_TYPE.GEM_LIFE, ObjectiveData.Get("gem_green").variable);
        Assert.Equal(OBJECTIVE_TYPE.BLOCK, ObjectiveData.Get("block").type);
        Assert.Equal("forest", PvEMapData.Current.map);
        Assert.Equal(ITEM_TYPE.OBSTACLE_FIRE, ObstacleData.Get("obstacle_fire00").obstacle_type);
        Assert.NotNull(GreetingData.GetRandom());
    }
}
