using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Loads the 22 shipped tables once, in InitManager.LoadData's order, each through its own Init.
/// </summary>
public class DataTablesFixture
{
    public DataTablesFixture()
    {
        var inits = new List<KeyValuePair<string, Action<TextAsset>>> {
            new("localizations", LocalizationData.Init), new("creatures", CreatureData.Init),
            new("creature_unlock", CreatureUnlockData.Init), new("hp", HPData.Init),
            new("powerup items", PowerUpData.Init), new("attacks", AttackData.Init), new("xp", ExpData.Init),
            new("quests", QuestData.Init), new("upgrades", UpgradeData.Init), new("modifiers", ModifierData.Init),
            new("chests", ChestData.Init), new("ai", AiData.Init), new("ai_name", AiData.InitName),
            new("obstacles", ObstacleData.Init), new("objectives", ObjectiveData.Init), new("item_shop", ShopData.Init),
            new("pvp", PvPData.Init), new("pve", PvEData.Init), new("pve_abtest", PvEData.InitB),
            new("pve_map", PvEMapData.Init), new("greetings", GreetingData.Init), new("item_packages", PackageData.Init),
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
    public void CreaturesHaveEveryLevelTheirPowerUpsAndLayouts()
    {
        var llama = CreatureData.Get("creature_llama", 13);
        Assert.Equal("Llama", llama.Title);
        Assert.Equal(100, PowerUpData.Get(llama.active).type);
        Assert.True(HPData.Get(llama.attack_layout).total > 0);
        Assert.Equal(11, CreatureData.GetAllNames().Count);
        for (int id = 0; id <= 10; id++)
            Assert.NotNull(CreatureData.Get(CreatureUnlockData.Get(id).creature, 13));
        Assert.Equal(3, CreatureUnlockData.GetAvailableCreatures(0).Count);
        Assert.Equal("Llama", new UserCreature("creature_llama", 0, 1).Title);
        Assert.Equal("PU_COL", PowerUpData.GetByType(136).title);
        Assert.Equal(3, AttackData.GetTimers((AttackSpecial)1));
    }

    [Fact]
    public void ShopQuestAndUpgradeCostsResolve()
    {
        Assert.Equal(50, ShopData.Get("item_life_refill").sale_price);
        Assert.NotNull(ShopData.Get("item_fill_max_heart"));
        foreach (var name in new[] { "item_gacha_small", "item_gacha_medium", "item_gacha_large" })
            for (int tier = 0; tier <= 5; tier++)
                Assert.Equal(name, ChestData.Get(ShopData.Get(name).name, tier).name);
        Assert.Equal(100000, UpgradeData.GetNextCostGold(12));
        Assert.Equal(UpgradeData.GetNextCostCard(12), UpgradeData.GetNextCostCard(13));
        Assert.Equal("Use 5 Sweep power gems", QuestData.Get(109).Desc);
        Assert.Equal(5, QuestData.Get(103).gem_reward);
        Assert.Equal(0.5f, ExpData.GetProgress(1, 50));
        Assert.Equal(10, ModifierData.Get("mod_speed").variable);
    }

    [Fact]
    public void ArenaTiersAndOpponentsResolve()
    {
        Assert.Same(PvPData.GetAll()[0], PvPData.Current);
        Assert.Equal("Sky Arena", PvPData.Get(100 + 5).ArenaTitle);
        Assert.Equal("ai_pvp_tier_3", AiData.GetWithPvpTier("pvp_tier_3").name);
        Assert.Equal("ai_qualify_5", AiData.GetQualifyingAI(4).name);
        Assert.Equal("ai_easy_1", AiData.Current.name);
        Assert.Equal(20, EloData.GetMedal(1000, 1000, true));
    }

    [Fact]
    public void StagesHaveLimitsObjectivesAndOpponents()
    {
        var first = PvEData.GetStage(1);
        Assert.Same(first, PvEData.Current);
        Assert.Equal(LIMIT_TYPE.TURN, first.limit_type);
        Assert.Equal(ITEM_TYPE.GEM_LIFE, first.objectives[0].objective.variable);
        Assert.Equal(10, first.objectives[0].count);
        Assert.False(first.player_loadout);
        Assert.Equal("creature_llama", first.localCreatures[0].cData.name);
        for (int no = 1; no <= 21; no++) {
            var stage = PvEData.GetStage(no);
            Assert.True(stage.limit > 0 && stage.objectives.TrueForAll(o => o.objective != null && o.count > 0));
            Assert.NotNull(stage.aiData);
            Assert.NotNull(stage.oppCreatures[0].cData);
        }
        Assert.Equal("creature_bunny", PvEData.GetStage(3).item_rewards[0].creature);
        Assert.True(PvEData.GetStage(10).IsBossPvE());
        Assert.True(PvEData.GetStage(5).IsDamagePvE());
        Assert.True(PvEData.GetStage(4).IsBlockPvE());
        Assert.Equal(new List<ITEM_TYPE> { ITEM_TYPE.GEM_LIFE }, PvEData.GetStage(4).removeGems);
        for (int r = 1; r <= 5; r++)
            Assert.True(PvEData.Get("pve_qualifier_stage_" + r).IsBossPvE());
        Assert.Equal("forest", PvEMapData.Current.map);
        Assert.Equal(ITEM_TYPE.OBSTACLE_FIRE, ObstacleData.Get("obstacle_fire00").obstacle_type);
        Assert.NotNull(GreetingData.GetRandom());
        Assert.Equal("starter1", PackageData.GetAll()[0].name);
    }
}
