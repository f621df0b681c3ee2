// The game server stand-in: the 39 API commands, each applying its evident effect to the account.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    public partial class GameServer
    {
        static (int, JsonNode) Ok(JsonNode info) => (0, info);
        static (int, JsonNode) Fail(int err) => (err, null);

        (int, JsonNode) Run(int cmd, Args a)
        {
            switch (cmd)
            {
                case 1001: case 3000: return Ok(new JsonObject());
                case 1004: return Login(a);
                case 2007: return Drop(Accounts.Values.FirstOrDefault(x => x.AccountId == a.L(0)));
                case 2008: return Drop(Accounts.Values.FirstOrDefault(x => x.Npsn == a.B(1)));
            }
            if (!Accounts.TryGetValue(a.L(0), out var u)) return Fail(-2006);
            switch (cmd)
            {
                case 2002: return ChangeName(u, a.B(1));
                case 2005:
                    (u.Exp, u.Level, u.Gold, u.Gems, u.Stars, u.ChestSlotCnt) = (a.N(1), a.N(2), a.N(3), a.N(4), a.N(5), a.N(6));
                    return Ok(Profile(u));
                case 2006: return Drop(u);
                case 2102: return SetTeam(u, a.N(1), a.N(2), a.N(3));
                case 2103: return ChooseThird(u, a.N(1), a.N(2));
                case 2104: return Upgrade(u, a.N(1));
                case 2105: return Swap(u, a.N(1), a.N(2));
                case 2106: u.Creatures.ForEach(c => c.Level = 1); return Ok(CreatureList(u, false));
                case 2107: u.FtueCompleted = 1; return Ok(new JsonObject { ["is_ftue_completed"] = 1 });
                case 2108: return Equip(u, a.N(1));
                case 2199: return UnlockAll(u);
                case 2201:
                    if (a.N(1) > u.PveStage) return Fail(-2024);
                    return Ok(OpenChest(u, ChestRow(DefaultChest(), Math.Max(1, Tier(u).tier)), 0));
                case 2202: return Ok(OpenChest(u, ChestRow(DefaultChest(), Math.Max(1, Tier(u).tier)), 0));
                case 2203: return OpenSlot(u, a.N(1));
                case 2204: return OpenShopChest(u, a.B(1));
                case 2207: case 2208: case 2211: return AddChest(u, cmd);
                case 2209: return UnlockChest(u, a.N(1));
                case 2210: return BuyItem(u, a.B(1));
                case 2301:
                    Regen(u);
                    if (u.Hearts <= 0) return Fail(-2014);
                    if (u.Hearts >= MaxHeart) u.HeartTime = Now;
                    u.Hearts--;
                    u.PveStarted = true;
                    return Ok(Hearts(u));
                case 2302: return FinishPvE(u, a);
                case 2303: return FinishPvP(u, a.N(1) == 1, a.N(2) == 1, a.N(3), a.N(4), a.N(5));
                case 2304: return CollectPvE(u, a.N(1));
                case 2305:
                    // The heart of a stage started (2301) and not finished comes back; nothing else.
                    Regen(u);
                    if (u.PveStarted) u.Hearts = Math.Min(MaxHeart, u.Hearts + 1);
                    u.PveStarted = false;
                    return Ok(Hearts(u));
                case 2401: return Exchange(u, a.N(1));
                case 2402: u.Hearts = MaxHeart; u.HeartTime = Now; return Ok(Hearts(u));
                case 2403: Regen(u); return ChargeHeart(u, a.S(2));
                case 2501: return DailyQuests(u);
                case 2502: return ClaimQuest(u, a.N(1));
                case 2503: return Ok(new JsonArray());
                case 2504: return Fail(-2033);
                case 3002: case 3901: return BuyIap(u, a);
            }
            return Fail(-1001);
        }

        // ---- account ----

        (int, JsonNode) Login(Args a)
        {
            string npsn = a.B(0);
            var u = Accounts.Values.FirstOrDefault(x => x.Npsn == npsn) ?? NewAccount(npsn);
            u.PveStage = Math.Max(u.PveStage, a.N(3));
            u.LoginDate = Now;
            var o = Profile(u);
            o["account_id"] = u.AccountId;
            o["login_date"] = Unix(u.LoginDate);
            o["pve_stage_no"] = u.PveStage;
            o["pve_reward_cnt"] = u.PveRewardCnt;
            o["ftue_chest_cnt"] = u.FtueChestCnt;
            o["buy_starterpack_no"] = u.BuyPackageNo;
            o["trophy_cnt1"] = u.TrophyCnt1;
            o["trophy_cnt2"] = u.TrophyCnt2;
            o["trophy_quest_starttime1"] = u.TrophyStart1;
            o["trophy_quest_starttime2"] = u.TrophyStart2;
            o["server_date"] = Iso(Now);
            var creatures = new JsonArray();
            for (int i = 0; i < u.Creatures.Count; i++)
            {
                var c = u.Creatures[i];
                creatures.Add(new JsonObject { ["c_lvl"] = Clvl(c.Name, c.Level), ["name"] = c.Name, ["slot"] = i + 1, ["cnt"] = c.Count, ["level"] = c.Level, ["a_idx"] = c.ActiveIdx });
            }
            o["creatures"] = creatures;
            var chests = new JsonArray();
            for (int i = 0; i < ChestSlots; i++)
            {
                var c = u.Chests[i];
                if (c == null) continue;
                chests.Add(new JsonObject
                {
                    ["chest_reward_id"] = c.RowId, ["name"] = c.Name, ["tier_bonus"] = c.TierBonus, ["chest_slot_number"] = i,
                    ["open_request_datetime"] = c.UnlockStart.HasValue ? Unix(c.UnlockStart.Value) : 0,
                    ["open_request_datetime2"] = c.UnlockStart.HasValue ? Iso(c.UnlockStart.Value) : null,
                });
            }
            o["chests"] = chests.Count > 0 ? chests : null;
            return Ok(o);
        }

        Account NewAccount(string npsn)
        {
            var u = new Account { UserId = _nextUser++, AccountId = _nextAccount++, Npsn = npsn, Gold = 100, Gems = 10, RegDate = Now, HeartTime = Now };
            u.Name = "Sprout" + (1000 + u.UserId);
            string[] team = { "creature_llama", "creature_giraffe", "creature_axolotl" };
            for (int i = 0; i < team.Length; i++) u.Creatures.Add(new OwnedCreature { Name = team[i], ActiveIdx = i + 1 });
            Accounts[u.UserId] = u;
            return u;
        }

        JsonObject Profile(Account u)
        {
            var (tier, tierName) = Tier(u);
            return new JsonObject
            {
                ["user_id"] = u.UserId, ["user_name"] = u.Name, ["player_level"] = u.Level, ["creature_upgrade_cnt"] = u.Exp,
                ["pvp_tier"] = tier, ["pvp_tier_name"] = tierName, ["pvp_win_cnt"] = u.PvpWin, ["pvp_loss_cnt"] = u.PvpLoss,
                ["gold_cnt"] = u.Gold, ["diamond_cnt"] = u.Gems, ["chest_slot_cnt"] = u.ChestSlotCnt,
                ["running_medal_cnt"] = u.Medals, ["accumulated_medal_cnt"] = u.AccMedals,
                ["is_ftue_completed"] = u.FtueCompleted, ["is_qr_completed"] = u.PvpWin >= 5 ? 1 : 0, ["reg_date"] = Unix(u.RegDate),
            };
        }

        (int, JsonNode) ChangeName(Account u, string name)
        {
            if (name.Length == 0) return Fail(-2003);
            if (Accounts.Values.Any(x => x != u && x.Name == name)) return Fail(-2003);
            u.Name = name;
            return Ok(new JsonObject { ["user_name"] = name });
        }

        (int, JsonNode) Drop(Account u)
        {
            if (u == null) return Fail(-2001);
            Accounts.Remove(u.UserId);
            return Ok(new JsonObject());
        }

        // ---- creatures and team ----

        (int, JsonNode) SetTeam(Account u, params int[] ids)
        {
            var team = ids.Select(id => Owned(u, id)).ToList();
            if (team.Any(c => c == null) || team.Distinct().Count() != team.Count) return Fail(-2007);
            u.Creatures.ForEach(c => c.ActiveIdx = 0);
            for (int i = 0; i < team.Count; i++) team[i].ActiveIdx = i + 1;
            return Ok(new JsonObject());
        }

        (int, JsonNode) ChooseThird(Account u, int idx, int id)
        {
            var c = Owned(u, id);
            if (c == null || idx < 1 || idx > 3) return Fail(-2007);
            var old = u.Creatures.Find(x => x.ActiveIdx == idx);
            if (old != null) old.ActiveIdx = c.ActiveIdx;
            c.ActiveIdx = idx;
            return Ok(new JsonObject { ["creature_level_id_old"] = old == null ? 0 : Clvl(old.Name, old.Level), ["creature_level_id_new"] = id });
        }

        (int, JsonNode) Swap(Account u, int oldId, int newId)
        {
            var o = Owned(u, oldId);
            var n = Owned(u, newId);
            if (o == null || n == null || o.ActiveIdx == 0) return Fail(-2007);
            (o.ActiveIdx, n.ActiveIdx) = (n.ActiveIdx, o.ActiveIdx);
            return Ok(new JsonObject());
        }

        (int, JsonNode) Equip(Account u, int id)
        {
            var c = Owned(u, id);
            if (c == null) return Fail(-2007);
            if (c.ActiveIdx == 0)
            {
                int free = Enumerable.Range(1, 3).FirstOrDefault(i => u.Creatures.All(x => x.ActiveIdx != i));
                if (free == 0) return Fail(-2015);
                c.ActiveIdx = free;
            }
            return Ok(new JsonObject());
        }

        (int, JsonNode) UnlockAll(Account u)
        {
            foreach (var name in Table("creatures").Select(r => S(r, "name")).Distinct())
                if (u.Creature(name) == null) u.Creatures.Add(new OwnedCreature { Name = name });
            return Ok(CreatureList(u, true));
        }

        JsonArray CreatureList(Account u, bool withWins)
        {
            var arr = new JsonArray();
            for (int i = 0; i < u.Creatures.Count; i++)
            {
                var c = u.Creatures[i];
                int id = Clvl(c.Name, c.Level);
                var o = new JsonObject
                {
                    ["creature_level_id"] = id, ["name"] = c.Name, ["title"] = S(CreatureRow(id), "title"), ["slot_number"] = i + 1,
                    ["creature_cnt"] = c.Count, ["level"] = c.Level, ["active_idx"] = c.ActiveIdx,
                };
                if (withWins) o["pvp_win_cnt"] = u.PvpWin;
                arr.Add(o);
            }
            return arr;
        }

        (int, JsonNode) Upgrade(Account u, int id)
        {
            var c = Owned(u, id);
            if (c == null || c.Level >= MaxCreatureLevel) return Fail(-2007);
            var (cards, gold) = UpgradeCost(c.Level);
            if (c.Count < cards) return Fail(-2007);
            if (u.Gold < gold) return Fail(-2004);
            int oldId = Clvl(c.Name, c.Level);
            c.Count -= cards;
            u.Gold -= gold;
            c.Level++;
            u.Exp++;
            var arr = new JsonArray();
            void Add(string type, string name, int value) => arr.Add(new JsonObject { ["type"] = type, ["name"] = name, ["value"] = value });
            int level = LevelOf(u.Exp);
            if (level > u.Level)
            {
                // The level-up chest (LevelUpPopup shows item_gacha_medium) is paid with the upgrade.
                u.Level = level;
                foreach (var (kind, name, cnt) in Roll(u, ChestRow(DefaultChest(), Math.Max(1, Tier(u).tier))))
                    Add("CHEST_REWARD_" + kind, name, cnt);
            }
            Add("CREATURE_LEVEL_ID", c.Name, oldId);
            Add("CREATURE_LEVEL", c.Name, c.Level);
            Add("COST_CARD", c.Name, cards);
            Add("COST_GOLD", "GOLD", gold);
            Add("TOTAL_CARD", c.Name, c.Count);
            Add("TOTAL_GOLD", "GOLD", u.Gold);
            Add("PLAYER_LEVEL", "", u.Level);
            return Ok(arr);
        }

        // ---- chests ----

        /// <summary>Rolls a chest row's rewards into the account: cards split over up to 3 owned creatures, gold, gems.</summary>
        List<(string kind, string name, int cnt)> Roll(Account u, JsonObject row)
        {
            var list = new List<(string, string, int)>();
            var pool = u.Creatures.OrderBy(_ => _rnd.Next()).Take(3).ToList();
            var split = new int[pool.Count];
            for (int i = Rand(I(row, "card_min"), I(row, "card_max")); i > 0 && pool.Count > 0; i--) split[_rnd.Next(pool.Count)]++;
            for (int i = 0; i < pool.Count; i++)
                if (split[i] > 0) { pool[i].Count += split[i]; list.Add(("CREATURE", pool[i].Name, split[i])); }
            int gold = Rand(I(row, "gold_min"), I(row, "gold_max")), gem = Rand(I(row, "gem_min"), I(row, "gem_max"));
            if (gold > 0) { u.Gold += gold; list.Add(("GOLD", "GOLD", gold)); }
            if (gem > 0) { u.Gems += gem; list.Add(("GEM", "DIAMOND", gem)); }
            return list;
        }

        /// <summary>A gacha reply: the rolled rewards, and the gem cost as a COST entry.</summary>
        JsonArray OpenChest(Account u, JsonObject row, int gemCost)
        {
            var arr = new JsonArray();
            foreach (var (kind, name, cnt) in Roll(u, row))
                arr.Add(new JsonObject { ["reward_type"] = kind, ["creature_name"] = name, ["cnt"] = cnt });
            if (gemCost > 0)
            {
                u.Gems -= gemCost;
                arr.Add(new JsonObject { ["reward_type"] = "COST", ["creature_name"] = "DIAMOND", ["cnt"] = gemCost });
            }
            return arr;
        }

        int ChestSecondsLeft(SlotChest c)
        {
            int cooltime = I(Table("chests").FirstOrDefault(r => I(r, "id") == c.RowId), "cooltime");
            return c.UnlockStart.HasValue ? Math.Max(0, cooltime - (int)(Now - c.UnlockStart.Value).TotalSeconds) : cooltime;
        }

        (int, JsonNode) OpenSlot(Account u, int slot)
        {
            var c = slot >= 0 && slot < ChestSlots ? u.Chests[slot] : null;
            if (c == null) return Fail(-2010);
            // One gem per started 10 minutes still to wait (ChestInfoPopup's price); free once unlocked.
            int cost = (ChestSecondsLeft(c) + 599) / 600;
            if (u.Gems < cost) return Fail(-2005);
            var row = Table("chests").FirstOrDefault(r => I(r, "id") == c.RowId);
            if (row == null) return Fail(-2013);
            u.Chests[slot] = null;
            return Ok(OpenChest(u, row, cost));
        }

        (int, JsonNode) OpenShopChest(Account u, string code)
        {
            var shop = ShopRow(code);
            if (shop == null) return Fail(-3001);
            var row = ChestRow(code, Math.Max(1, Tier(u).tier));
            if (row == null) return Fail(-2013);
            int price = I(shop, "sale_price");
            if (u.Gems < price) return Fail(-3003);
            return Ok(OpenChest(u, row, price));
        }

        (int, JsonNode) AddChest(Account u, int cmd)
        {
            int slot = Array.IndexOf(u.Chests, null);
            if (slot < 0 || slot >= u.ChestSlotCnt) return Fail(-2009);
            int tier = Math.Max(1, Tier(u).tier);
            string name = DefaultChest();
            if (cmd == 2207)
            {
                // PvP chests: the shop's chests in table order, cycling.
                var names = Table("chests").Select(r => S(r, "name")).Distinct().Where(n => ShopRow(n) != null).ToList();
                if (u.ChestOrder >= names.Count) { u.ChestOrder = 0; u.ChestOrderCycle++; }
                name = names.Count > 0 ? names[u.ChestOrder++] : null;
            }
            else if (cmd == 2208)
            {
                // A star per PvE stage cleared since the last star chest (the client's UITopStar count).
                var star = Table("chests").FirstOrDefault(r => I(r, "star_cost") > 0);
                if (star == null || u.PveStage - u.PveRewardCnt * 10 < I(star, "star_cost")) return Fail(-2024);
                name = S(star, "name");
                u.PveRewardCnt++;
            }
            else u.FtueChestCnt++;
            var row = name == null ? null : ChestRow(name, tier);
            if (row == null) return Fail(-2013);
            u.Chests[slot] = new SlotChest { RowId = I(row, "id"), Name = name, TierBonus = I(row, "tier_bonus") };
            return Ok(new JsonObject
            {
                ["chest_name"] = name, ["tier_bonus"] = I(row, "tier_bonus"), ["chest_slot_number"] = slot,
                ["is_ftue_completed"] = u.FtueCompleted, ["ftue_chest_cnt"] = u.FtueChestCnt,
                ["chest_order"] = u.ChestOrder, ["chest_order_cycle_cnt"] = u.ChestOrderCycle,
            });
        }

        (int, JsonNode) UnlockChest(Account u, int slot)
        {
            var c = slot >= 0 && slot < ChestSlots ? u.Chests[slot] : null;
            if (c == null) return Fail(-2010);
            if (c.UnlockStart.HasValue) return Fail(-2011);
            if (u.Chests.Any(x => x != null && x.UnlockStart.HasValue && ChestSecondsLeft(x) > 0)) return Fail(-2012);
            c.UnlockStart = Now;
            return Ok(new JsonObject { ["open_request_datetime"] = Unix(c.UnlockStart.Value), ["open_request_datetime2"] = Iso(c.UnlockStart.Value) });
        }

        // ---- hearts, shop, exchange ----

        /// <summary>One heart back per 1500 s since the last charge, up to 5; a full count keeps the clock at now.</summary>
        void Regen(Account u)
        {
            int n = (int)((Now - u.HeartTime).TotalSeconds / HeartSeconds);
            if (u.Hearts + n >= MaxHeart) { u.Hearts = Math.Max(u.Hearts, MaxHeart); u.HeartTime = Now; }
            else if (n > 0) { u.Hearts += n; u.HeartTime = u.HeartTime.AddSeconds(n * HeartSeconds); }
        }

        /// <summary>Applies the hearts the game used (-1) and gave back (+1) offline, in order (User.HeartSeqStr).</summary>
        (int, JsonNode) ChargeHeart(Account u, string useSeq)
        {
            foreach (string step in useSeq.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (step == "-1" && u.Hearts > 0)
                {
                    if (u.Hearts >= MaxHeart) u.HeartTime = Now;
                    u.Hearts--;
                }
                else if (step == "1") u.Hearts = Math.Min(MaxHeart, u.Hearts + 1);
            }
            return Ok(Hearts(u));
        }

        static JsonObject Hearts(Account u) => new JsonObject { ["heart_cnt"] = u.Hearts, ["c_dttm"] = Iso(u.HeartTime) };

        (int, JsonNode) BuyItem(Account u, string code)
        {
            bool heart = code == "item_fill_max_heart" || code == "item_life_refill";
            var shop = ShopRow(code) ?? (heart ? ShopRow("item_life_refill") : null);
            if (shop == null && !heart) return Fail(-3001);
            // Chests and in-app products (a row with a store price) are not sold here.
            if (!heart && (ChestRow(code, 1) != null || I(shop, "quantity") <= 0 || S(shop, "price") != "")) return Fail(-3004);
            int price = shop != null ? I(shop, "sale_price") : 50;
            if (u.Gems < price) return Fail(-3003);
            u.Gems -= price;
            string type = heart ? "HEART" : "GOLD";
            int value = heart ? MaxHeart : I(shop, "quantity");
            if (heart) { u.Hearts = MaxHeart; u.HeartTime = Now; }
            else u.Gold += value;
            return Ok(new JsonObject { ["reward_type"] = type, ["reward_value"] = value, ["cost_type"] = "DIAMOND", ["cost_value"] = price, ["c_dttm"] = Iso(u.HeartTime) });
        }

        (int, JsonNode) Exchange(Account u, int demandGold)
        {
            // The missing gold at 20 gold per gem, rounded up (CurrencyPopup's price).
            int gems = (Math.Max(0, demandGold - u.Gold) + 19) / 20;
            if (gems > u.Gems) return Fail(-2005);
            u.Gems -= gems;
            u.Gold += gems * 20;
            return Ok(new JsonObject { ["gold_cnt"] = u.Gold, ["diamond_cnt"] = u.Gems, ["added_gold_cnt"] = gems * 20, ["used_diamond_cnt"] = gems });
        }

        // ---- PvE / PvP ----

        (int, JsonNode) FinishPvE(Account u, Args a)
        {
            int stage = a.N(1);
            bool cleared = a.N(2) == 1;
            u.Exp += a.N(3);
            u.Level += a.N(4);
            u.Gold += a.N(5);
            u.Gems += a.N(6);
            u.Stars += a.N(7);
            u.PveStarted = false;
            string rewardName = "";
            int rewardCnt = 0;
            if (cleared)
            {
                // A win gives the heart back (the client does the same when offline).
                Regen(u);
                u.Hearts = Math.Min(MaxHeart, u.Hearts + 1);
                if (stage > u.PveStage)
                {
                    u.PveStage = stage;
                    var row = Table("pve").FirstOrDefault(r => I(r, "stage_no") == stage);
                    var names = row?["rewards"] as JsonArray;
                    var counts = row?["reward_counts"] as JsonArray;
                    if (names != null && names.Count > 0)
                    {
                        rewardName = names[0]?.ToString() ?? "";
                        rewardCnt = counts != null && counts.Count > 0 ? (int)counts[0].GetValue<double>() : 1;
                        var c = u.Creature(rewardName);
                        if (c == null) u.Creatures.Add(c = new OwnedCreature { Name = rewardName });
                        c.Count += rewardCnt;
                    }
                }
            }
            return Ok(new JsonObject
            {
                ["gold_cnt"] = u.Gold, ["diamond_cnt"] = u.Gems, ["heart_cnt"] = u.Hearts, ["c_dttm"] = Iso(u.HeartTime),
                ["reward_creature_cnt"] = rewardCnt, ["reward_creature_name"] = rewardName, ["pve_stage_no"] = u.PveStage,
            });
        }

        (int, JsonNode) CollectPvE(Account u, int stage)
        {
            if (stage > u.PveStage) return Fail(-2024);
            if (stage <= u.PveRewardCnt * 10) return Fail(-2021);
            u.PveRewardCnt++;
            u.Gold += 20;
            return Ok(new JsonObject { ["stage_number"] = stage, ["gold_cnt"] = u.Gold });
        }

        (int, JsonNode) FinishPvP(Account u, bool win, bool restore, int gems, int stars, int medals)
        {
            if (win) u.PvpWin++;
            else u.PvpLoss++;
            // An online win pays the arena's bonus gold (its tier's pvp row) and a chest; a duel played offline
            // and sent later (is_restore) earns neither.
            if (win && !restore) u.Gold += Table("pvp").Where(r => I(r, "id") == 100 + Tier(u).tier).Select(r => I(r, "bonus_reward")).FirstOrDefault();
            u.Gems += gems;
            u.Stars += stars;
            u.Medals = Math.Max(0, u.Medals + medals);
            if (medals > 0) u.AccMedals += medals;
            string chest = "";
            int slot = -1, tierBonus = 0;
            if (win && !restore && AddChest(u, 2207) is (0, JsonObject added))
            {
                chest = S(added, "chest_name");
                slot = I(added, "chest_slot_number");
                tierBonus = I(added, "tier_bonus");
            }
            var o = Profile(u);
            o["chest_name"] = chest;
            o["chest_slot_number"] = slot;
            o["tier_bonus"] = tierBonus;
            return Ok(o);
        }

        // ---- daily quests ----

        (int, JsonNode) DailyQuests(Account u)
        {
            // Empty slots are filled once 6 hours have passed since the last issue (UIQuestItem's countdown).
            if (u.Quests.Count < MaxQuests && Now >= u.QuestIssue.AddHours(6))
            {
                var pool = Table("quests").Select(r => I(r, "id")).Where(id => u.Quests.All(q => q.QId != id)).OrderBy(_ => _rnd.Next()).ToList();
                for (int i = 0; u.Quests.Count < MaxQuests && i < pool.Count; i++)
                    u.Quests.Add(new DailyQuest { QId = pool[i], MapId = u.NextMapId++, Issued = Now });
                u.QuestIssue = Now;
            }
            return Ok(new JsonArray(u.Quests.Select(q => (JsonNode)new JsonObject { ["q_id"] = q.QId, ["map_id"] = q.MapId, ["q_dttm"] = Iso(q.Issued) }).ToArray()));
        }

        (int, JsonNode) ClaimQuest(Account u, int mapId)
        {
            var q = u.Quests.Find(x => x.MapId == mapId);
            if (q == null) return Fail(-2033);
            var row = Table("quests").FirstOrDefault(r => I(r, "id") == q.QId);
            int gold = I(row, "gold_reward"), gem = I(row, "gem_reward");
            if (gold > 0) u.Gold += gold;
            else u.Gems += gem;
            u.Quests.Remove(q);
            return Ok(new JsonObject { ["reward_gold_cnt"] = gold, ["reward_gem_cnt"] = gem });
        }

        // ---- in-app purchases: granted only for a receipt the store (a test) marked paid ----

        (int, JsonNode) BuyIap(Account u, Args a)
        {
            string receipt = a.B(2), product = a.S(3);
            var packages = Table("item_packages");
            var pack = packages.FirstOrDefault(r => S(r, "package") == product);
            var gemPack = pack == null ? ShopRow(product) : null;
            if (pack == null && gemPack == null) return Fail(-3001);
            if (!_paid.Remove(receipt)) return Fail(-3005);
            var o = new JsonObject
            {
                ["product_id"] = product, ["order_id"] = "ORDER-" + _nextOrder++, ["price"] = a.D(6),
                ["verified_yn"] = "Y", ["shop_code"] = a.S(1),
            };
            if (pack != null)
            {
                string name = S(pack, "creature");
                int cnt = I(pack, "creature_count"), gold = I(pack, "gold_count"), gem = I(pack, "gem_count");
                var c = u.Creature(name);
                if (c == null) u.Creatures.Add(c = new OwnedCreature { Name = name });
                c.Count += cnt;
                u.Gold += gold;
                u.Gems += gem;
                u.BuyPackageNo = packages.IndexOf(pack) + 1;
                o["reward_type"] = "CHEST";
                o["reward_gem"] = gem;
                o["reward_gold"] = gold;
                o["reward_creature_name"] = name;
                o["reward_creature_cnt"] = cnt;
                o["buy_starterpack_no"] = u.BuyPackageNo;
            }
            else
            {
                u.Gems += I(gemPack, "quantity");
                o["reward_type"] = "DIAMOND";
                o["reward_gem"] = I(gemPack, "quantity");
            }
            return Ok(o);
        }
    }
}
