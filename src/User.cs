/*
 * Holds the signed-in player's state in memory and mirrors it to SecurityPlayerPrefs: LoadFromFile
 * refills the stored fields from their keys, and each Save method writes one group back. Currency,
 * hearts, PvE progress and team edits through EquipCreature and the swaps are applied locally and
 * saved at once, the team edits then notifying the server through ApiSender. Chest unlocks and
 * openings wait for the server's reply instead, change HasChestList only on success and save it;
 * the unlock and slot-opening calls fire ReloadGacha after every reply so the chest slots redraw.
 * Creatures and chests are stored as JSON, duel results and the team as delimited strings, and
 * heart and chest times as UTC tick strings.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The signed-in player: identity, currencies, progress, creatures, chests and hearts, kept in
/// SecurityPlayerPrefs under the UserPrefs keys.
/// </summary>
public class User
{
    // Identity
    public string AccountSN;
    public long AccountID;
    public long UserId;
    public string UserName;
    public long RegDate;
    public long LastLoginDate;
    public string Status;

    // Progress
    public int CurrentLv;
    public int CurrentExp;
    public int PvEStageNo;
    /// <summary>
    /// Star chests opened so far; OpenPvEStarChest raises it and derives PvEStageRewardNo from it.
    /// </summary>
    public int PvERewardCnt;
    /// <summary>
    /// Stage number covered by the last star chest; PvEStageNo minus this is the star count
    /// UICollectStar shows, for example 34 - 30 = 4.
    /// </summary>
    public int PvEStageRewardNo;
    public int FtueCompleted;
    public int FtueChestCnt;

    // Currency
    public int CurrentGold;
    public int CurrentGem;
    public int CurrentMedal;
    public int AccumulatedMedal;
    public int BuyPackageNo;

    // PvP
    public int PvpTier;
    public string PvpTierName;
    public int PvpWinCnt;
    public int PvpLossCnt;
    public int consecutiveWin;
    public int consecutiveLoss;
    public int QrCompleted;
    public bool hasChangedPvP;
    /// <summary>
    /// AddUnCommitedPvP appends to this and saves it; LoadFromFile reads it back, so the results
    /// survive a restart.
    /// </summary>
    public PvPResults UnCommitedPvPResults = new PvPResults();

    // Trophy quests
    public int TrophyCnt1;
    public int TrophyCnt2;
    public long TrophyQuestStarttime1;
    public long TrophyQuestStarttime2;
    /// <summary>
    /// Refilled from TrophyCnt1/2 and TrophyQuestStarttime1/2 by LoadFromFile.
    /// </summary>
    public TrophyQuest[] hasTrophyQuests = { new TrophyQuest(), new TrophyQuest() };

    // Hearts
    public int Heart;
    public DateTime LastHeartChargeTime;
    /// <summary>
    /// Offline heart changes in order, -1 per heart used and 1 per heart restored, stored as a
    /// comma list through HeartSeqStr.
    /// </summary>
    public List<int> HeartUseSeq = new List<int>();

    // Creatures
    public List<UserCreature> hasCreatures = new List<UserCreature>();
    /// <summary>
    /// Holds the same UserCreature objects as hasCreatures, in slot order, so a level or count
    /// change shows in both lists.
    /// </summary>
    public List<UserCreature> teamCreatures = new List<UserCreature>();

    // Chests, by slot number
    public int ChestSlotCnt;
    /// <summary>
    /// An empty slot has no entry, which GetChest turns into null.
    /// </summary>
    public Dictionary<int, UserChest> HasChestList = new Dictionary<int, UserChest>();

    // The last opened gacha
    public List<GachaCreature> openGachaCreatures = new List<GachaCreature>();
    public int openGachaGold;
    public int openGachaGem;

    public bool IsBTester
    {
        get { return Configure.Instance.isBTest; }
    }

    public bool IsUnlockedDuel
    {
        get { return PvEStageNo >= 20; }
    }

    public bool HasFTUEUnlockDuel
    {
        // The duel tutorial is lobby part 20.
        get { return SecurityPlayerPrefs.GetInt(string.Format(UserPrefs.PREFS_FTUE_LOBBY_STAGE, FTUEPart.STAGE20), 0) != 0; }
    }

    public bool HasFTUEGacha
    {
        get { return SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_FTUE_LOBBY_GACHA, 0) != 0; }
    }

    public bool HasFTUEUpgade
    {
        get { return SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_FTUE_LOBBY_UPGRADE, 0) != 0; }
    }

    public bool HasFTUEArena
    {
        get { return SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_FTUE_LOBBY_ARENA, 0) != 0; }
    }

    /// <summary>
    /// Like the flag below, stored as 1 or 0 and read as true for any nonzero value.
    /// </summary>
    public bool QualifyRoundStarted
    {
        get { return SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_QUALIFY_START, 0) != 0; }
        set { SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_QUALIFY_START, value ? 1 : 0); }
    }

    public bool QualifyRoundCompleted
    {
        get { return SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_QUALIFY_COMPLETE_POPUP, 0) != 0; }
        set { SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_QUALIFY_COMPLETE_POPUP, value ? 1 : 0); }
    }

    /// <summary>
    /// For example [-1, -1, 1] gives "-1,-1,1", the form LoadFromFile splits and parses back.
    /// </summary>
    public string HeartSeqStr
    {
        get { return string.Join(",", HeartUseSeq); }
    }

    /// <summary>
    /// A chest is counting down: its unlock was started and has not ended.
    /// </summary>
    public bool HasCurrentUnlocking
    {
        get
        {
            foreach (var chest in HasChestList.Values)
                if (chest.unlocking && !chest.available) return true;
            return false;
        }
    }

    #region Persistence

    public void LoadFromFile()
    {
        // long.TryParse sets UserId to 0 when the stored text does not parse.
        long.TryParse(SecurityPlayerPrefs.GetString(UserPrefs.PREFS_USER_ID, "0"), out UserId);
        UserName = SecurityPlayerPrefs.GetString(UserPrefs.PREFS_USER_NAME, string.Empty);
        CurrentLv = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_LV, 1);
        CurrentExp = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_EXP, 0);
        CurrentGold = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_GOLD, 0);
        CurrentGem = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_GEM, 0);
        CurrentMedal = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_MEDAL, 0);
        AccumulatedMedal = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_MEDAL_ACCUM, 0);
        BuyPackageNo = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_USER_BUY_PACKAGE_NO, 0);
        PvEStageNo = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_PVE_CURRENT_STAGE, 0);
        PvERewardCnt = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_PVE_REWARD_COUNT, 0);
        PvEStageRewardNo = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_PVE_REWARD_STAGE, 0);
        PvpTier = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_PVP_TIER, 0);
        PvpTierName = SecurityPlayerPrefs.GetString(UserPrefs.PREFS_PVP_TIER_NAME, string.Empty);
        PvpWinCnt = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_PVP_WIN, 0);
        // The loss count and the FTUE, trophy, creature and chest values use literal key strings,
        // which the matching Save methods must write with exactly the same text.
        PvpLossCnt = SecurityPlayerPrefs.GetInt("SPROUTS_PVP_LOSS", 0);
        LoadPvPResults();
        FtueCompleted = SecurityPlayerPrefs.GetInt("SPROUTS_FTUE_COMPLETE", 0);
        FtueChestCnt = SecurityPlayerPrefs.GetInt("SPROUTS_FTUE_CHEST_CNT", 0);

        TrophyCnt1 = SecurityPlayerPrefs.GetInt("SPROUTS_TROPHY_CNT1", 0);
        TrophyCnt2 = SecurityPlayerPrefs.GetInt("SPROUTS_TROPHY_CNT2", 0);
        long.TryParse(SecurityPlayerPrefs.GetString("SPROUTS_TROPHY_START1", "0"), out TrophyQuestStarttime1);
        long.TryParse(SecurityPlayerPrefs.GetString("SPROUTS_TROPHY_START2", "0"), out TrophyQuestStarttime2);
        // The two quest objects are refilled from the counters and start times just loaded.
        hasTrophyQuests[0].From(TrophyCnt1, TrophyQuestStarttime1);
        hasTrophyQuests[1].From(TrophyCnt2, TrophyQuestStarttime2);

        Heart = SecurityPlayerPrefs.GetInt(UserPrefs.PREFS_HEART, 0);
        long ticks;
        // A charge time never saved reads as tick 0, so UpdateHeart later sees an elapsed time of
        // about two thousand years and fills the hearts to the full count.
        long.TryParse(SecurityPlayerPrefs.GetString(UserPrefs.PREFS_HEART_UPDATE, "0"), out ticks);
        // The ticks are read as UTC, matching SaveHeart, which stores ToUniversalTime ticks.
        LastHeartChargeTime = new DateTime(ticks, DateTimeKind.Utc);
        HeartUseSeq.Clear();
        // RemoveEmptyEntries turns an empty string into no entries; an entry that is not an
        // integer makes int.Parse throw and stops the load.
        foreach (string seq in SecurityPlayerPrefs.GetString(UserPrefs.PREFS_HEART_SEQ, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            HeartUseSeq.Add(int.Parse(seq));

        // Clears the team too, so the team names below are matched only against the creatures just
        // loaded.
        RemoveCreatures();
        JSONObject creatures = new JSONObject(SecurityPlayerPrefs.GetString("SPROUTS_CREATURES", string.Empty));
        // If the stored text does not parse to a JSON array, no creatures are added.
        if (creatures.IsArray)
        {
            foreach (JSONObject c in creatures.list)
                AddCreature(c["name"].str, (int)c["count"].n, (int)c["level"].n);
        }
        // Team names are resolved against owned creatures in stored order; a name with no owned
        // creature is dropped.
        foreach (string name in SecurityPlayerPrefs.GetString(UserPrefs.PREFS_TEAM_CREATURES, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            UserCreature uc = hasCreatures.Find(x => x.name == name);
            if (uc != null) teamCreatures.Add(uc);
        }

        // Chests come back with name, tier, unlock time and unlocking flag; available is not
        // stored, so ReloadChestSlots works it out again from the time.
        ClearChests();
        JSONObject chests = new JSONObject(SecurityPlayerPrefs.GetString("SPROUTS_CHESTS", string.Empty));
        if (chests.IsArray)
        {
            foreach (JSONObject c in chests.list)
            {
                UserChest chest = new UserChest();
                // time is a string of ticks, as SaveChests writes it, read as UTC; long.Parse
                // throws on anything else.
                chest.From(c["name"].str, (int)c["tier"].n, new DateTime(long.Parse(c["time"].str), DateTimeKind.Utc));
                chest.unlocking = c["unlocking"].n != 0;
                // A later entry for the same slot replaces an earlier one.
                HasChestList[(int)c["slot"].n] = chest;
            }
        }
    }

    public void SaveExp()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_LV, CurrentLv);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_EXP, CurrentExp);
    }

    public void SaveCurrency()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_GOLD, CurrentGold);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_GEM, CurrentGem);
    }

    public void SaveMedal()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_MEDAL, CurrentMedal);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_MEDAL_ACCUM, AccumulatedMedal);
    }

    public void SavePackagNo()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_USER_BUY_PACKAGE_NO, BuyPackageNo);
    }

    public void SavePvE()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_PVE_CURRENT_STAGE, PvEStageNo);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_PVE_REWARD_COUNT, PvERewardCnt);
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_PVE_REWARD_STAGE, PvEStageRewardNo);
    }

    public void SavePvPTier()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_PVP_TIER, PvpTier);
        SecurityPlayerPrefs.SetString(UserPrefs.PREFS_PVP_TIER_NAME, PvpTierName);
    }

    public void SavePvPWinCount()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_PVP_WIN, PvpWinCnt);
        SecurityPlayerPrefs.SetInt("SPROUTS_PVP_LOSS", PvpLossCnt);
    }

    /// <summary>
    /// The results not yet on the server, one "win,diamond,star,medal" per entry.
    /// </summary>
    public void SavePvPResults()
    {
        // A win with 2 diamonds, 1 star and 30 medals becomes "1,2,1,30"; entries are joined with
        // ";".
        var entries = UnCommitedPvPResults.List.ConvertAll(r => string.Format("{0},{1},{2},{3}", r.win ? 1 : 0, r.getDiamond, r.getStar, r.getMedal));
        SecurityPlayerPrefs.SetString(UserPrefs.PREFS_PVP_RESULTS, string.Join(";", entries));
    }

    void LoadPvPResults()
    {
        UnCommitedPvPResults.List.Clear();
        foreach (string entry in SecurityPlayerPrefs.GetString(UserPrefs.PREFS_PVP_RESULTS, string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // Each entry needs at least four comma fields; v[0] is "1" for a win and anything else
            // reads as a loss.
            string[] v = entry.Split(',');
            UnCommitedPvPResults.List.Add(new PvPResult { win = v[0] == "1", getDiamond = int.Parse(v[1]), getStar = int.Parse(v[2]), getMedal = int.Parse(v[3]) });
        }
    }

    public void SaveTrophyQuests()
    {
        SecurityPlayerPrefs.SetInt("SPROUTS_TROPHY_CNT1", TrophyCnt1);
        SecurityPlayerPrefs.SetInt("SPROUTS_TROPHY_CNT2", TrophyCnt2);
        // Start times are written as decimal strings, which LoadFromFile reads back with
        // long.TryParse, getting 0 from bad text.
        SecurityPlayerPrefs.SetString("SPROUTS_TROPHY_START1", TrophyQuestStarttime1.ToString());
        SecurityPlayerPrefs.SetString("SPROUTS_TROPHY_START2", TrophyQuestStarttime2.ToString());
    }

    public void SaveFtueComplete()
    {
        SecurityPlayerPrefs.SetInt("SPROUTS_FTUE_COMPLETE", FtueCompleted);
        SecurityPlayerPrefs.SetInt("SPROUTS_FTUE_CHEST_CNT", FtueChestCnt);
    }

    public void SaveHeart()
    {
        SecurityPlayerPrefs.SetInt(UserPrefs.PREFS_HEART, Heart);
        // ToUniversalTime leaves a UTC time unchanged, so values set from UtcNow or loaded as UTC
        // are stored as they are.
        SecurityPlayerPrefs.SetString(UserPrefs.PREFS_HEART_UPDATE, LastHeartChargeTime.ToUniversalTime().Ticks.ToString());
        SecurityPlayerPrefs.SetString(UserPrefs.PREFS_HEART_SEQ, HeartSeqStr);
    }

    public void SaveTeam()
    {
        // Names only, in slot order; LoadFromFile matches them back to owned creatures.
        SecurityPlayerPrefs.SetString(UserPrefs.PREFS_TEAM_CREATURES, string.Join(",", teamCreatures.ConvertAll(x => x.name)));
    }

    public void SaveCreature(UserCreature creature)
    {
        // Writes the whole creature list, not just the one passed.
        SaveCreatures();
    }

    public void SaveCreatures()
    {
        JSONObject creatures = new JSONObject();
        foreach (UserCreature uc in hasCreatures)
        {
            JSONObject c = new JSONObject();
            c.AddField("name", uc.name);
            c.AddField("level", uc.level);
            c.AddField("count", uc.count);
            creatures.Add(c);
        }
        SecurityPlayerPrefs.SetString("SPROUTS_CREATURES", creatures.ToString());
    }

    public void SaveChests()
    {
        JSONObject chests = new JSONObject();
        foreach (KeyValuePair<int, UserChest> slot in HasChestList)
        {
            JSONObject c = new JSONObject();
            c.AddField("slot", slot.Key);
            c.AddField("name", slot.Value.cData.name);
            c.AddField("tier", slot.Value.tierBonus);
            c.AddField("unlocking", slot.Value.unlocking ? 1 : 0);
            // The time is written as its raw ticks with no conversion, and LoadFromFile reads it
            // back as UTC.
            c.AddField("time", slot.Value.unlockedTime.Ticks.ToString());
            chests.Add(c);
        }
        SecurityPlayerPrefs.SetString("SPROUTS_CHESTS", chests.ToString());
    }

    #endregion

    #region Currency

    public void AddGold(int gold)
    {
        CurrentGold += gold;
        SaveCurrency();
    }

    public void AddGem(int gem)
    {
        CurrentGem += gem;
        SaveCurrency();
    }

    public void UseGold(int gold)
    {
        // Nothing here stops CurrentGold going below zero; callers check the balance first.
        CurrentGold -= gold;
        SaveCurrency();
    }

    public void UseGem(int gem)
    {
        CurrentGem -= gem;
        SaveCurrency();
    }

    #endregion

    #region PvE / PvP

    /// <summary>
    /// The next stage is open: called on a PvE win, before the server hears of it.
    /// </summary>
    public void AddPvEStage()
    {
        // With PvEStageRewardNo unchanged, each call adds one to UICollectStar.CurrentStars.
        PvEStageNo++;
        SavePvE();
    }

    public void AddUnCommitedPvP(bool win, int getDiamond, int getStar, int getMedal, int getGold)
    {
        UnCommitedPvPResults.List.Add(new PvPResult { win = win, getDiamond = getDiamond, getStar = getStar, getMedal = getMedal });
        SavePvPResults();
    }

    public void ReloadPvP()
    {
        // The tier's popup is still due while its id is not marked seen (LobbyStage marks it).
        PvPData.Current = PvPData.Get(100 + PvpTier);
        // PvpTier 3 loads the PvPData for 103, and the flag key ends with that data's id; the flag
        // is read from plain UnityEngine.PlayerPrefs, where 0 or no key means not yet seen.
        hasChangedPvP = UnityEngine.PlayerPrefs.GetInt(string.Format("SPROUTS_NEW_PVP_ID_{0}", PvPData.Current.id), 0) == 0;
    }

    #endregion

    #region Hearts

    public void UpdateHeart()
    {
        // One heart per full 1500 s since the last charge, up to 5; a full count stops the clock.
        if (Heart >= UserDef.MAX_HEART)
            return;

        // Whole recovery periods only: with a 1500 s period, 3700 s elapsed gives 2 hearts and
        // leaves 700 s toward the next. A charge time in the future gives 0 or less and changes
        // nothing.
        int charged = (int)(DateTime.UtcNow.Subtract(LastHeartChargeTime).TotalSeconds / UserDef.HEART_RECOVERY_TIME);
        if (charged <= 0)
            return;

        Heart = Math.Min(Heart + charged, UserDef.MAX_HEART);
        // Below the cap the clock moves forward by the hearts given (3000 s in that example),
        // keeping the 700 s already waited; at the cap it restarts from now.
        LastHeartChargeTime = Heart >= UserDef.MAX_HEART ? DateTime.UtcNow : LastHeartChargeTime.AddSeconds(charged * UserDef.HEART_RECOVERY_TIME);
        SaveHeart();
    }

    /// <summary>
    /// Offline: a stage's heart taken here (-1 in the use sequence, which the next login's charge
    /// reports); false with none left. A full count starts the recovery clock.
    /// </summary>
    public bool ConsumeHeart()
    {
        // Recovered hearts are added first, so a heart that has come due can be spent.
        UpdateHeart();
        if (Heart <= 0)
            return false;

        // At the cap UpdateHeart never moves the clock, so it is restarted here before the count
        // drops; otherwise the old time would yield a recovery at once.
        if (Heart >= UserDef.MAX_HEART)
            LastHeartChargeTime = DateTime.UtcNow;
        Heart--;
        HeartUseSeq.Add(-1);
        SaveHeart();
        return true;
    }

    /// <summary>
    /// Offline: a heart given back (+1 in the use sequence), up to the full count.
    /// </summary>
    public void RestoreHeart()
    {
        // At the cap nothing changes and nothing is added to the sequence.
        if (Heart >= UserDef.MAX_HEART)
            return;

        Heart++;
        // Reaching the cap restarts the clock, as UpdateHeart does.
        if (Heart >= UserDef.MAX_HEART)
            LastHeartChargeTime = DateTime.UtcNow;
        HeartUseSeq.Add(1);
        SaveHeart();
    }

    #endregion

    #region Creatures

    public void AddCreature(string name, int count, int level = 1)
    {
        // A duplicate name adds to the existing count and keeps its level; level is used only for
        // a new creature.
        UserCreature uc = hasCreatures.Find(x => x.name == name);
        if (uc != null)
            uc.count += count;
        else
            hasCreatures.Add(new UserCreature(name, count, level));
    }

    public void RemoveCreatures()
    {
        hasCreatures.Clear();
        teamCreatures.Clear();
    }

    public void AddTeam(int creatureLevelId)
    {
        // Changes only the list in memory; SaveTeam is not called.
        teamCreatures.Add(GetCreature(creatureLevelId));
    }

    public void RemoveTeam(int creatureLevelId)
    {
        teamCreatures.Remove(GetCreature(creatureLevelId));
    }

    public List<UserCreature> GetTeams()
    {
        // The live list, not a copy: changes made by callers change the team.
        return teamCreatures;
    }

    public UserCreature GetTeam(string name)
    {
        return teamCreatures.Find(x => x.name == name);
    }

    public UserCreature GetCreature(string name)
    {
        return hasCreatures.Find(x => x.name == name);
    }

    public UserCreature GetCreature(int creatureLevelId)
    {
        // The id names a (creature, level) row; the creature is matched by name.
        string name = CreatureData.Get(creatureLevelId).name;
        // Null when the player owns no creature of that name.
        return hasCreatures.Find(x => x.name == name);
    }

    /// <summary>
    /// A new list each call, so callers can sort or change it without touching hasCreatures; the
    /// creatures in it are the same objects.
    /// </summary>
    public List<UserCreature> GetUnlockedCreatures()
    {
        // The creatures the player owns, out of all those in the creature table.
        return new List<UserCreature>(hasCreatures);
    }

    public int GetUnlockedCreatureCnt()
    {
        return GetUnlockedCreatures().Count;
    }

    public void EquipCreature(string name)
    {
        UserCreature creature = GetCreature(name);
        // An unknown name, a creature already in the team or a full team leaves everything
        // unchanged and sends nothing.
        if (creature == null || teamCreatures.Contains(creature) || teamCreatures.Count >= Configure.MAX_TEAM)
            return;

        // The team is changed and saved before the request is sent; no reply is handled here.
        teamCreatures.Add(creature);
        SaveTeam();
        ApiSender.Instance.P_USER_EQUIP_CREATURE(creature.cData.id);
    }

    public bool SwapCreature(string fromName, string toName)
    {
        // fromName leaves the team and toName takes its place; a creature already in the team
        // cannot come in twice.
        UserCreature from = GetTeam(fromName);
        UserCreature to = GetCreature(toName);
        if (from == null || to == null || teamCreatures.Contains(to))
            return false;

        // The incoming creature takes the leaving one's index, so the rest of the order is kept:
        // swapping B for D in [A, B, C] gives [A, D, C].
        teamCreatures[teamCreatures.IndexOf(from)] = to;
        SaveTeam();
        ApiSender.Instance.P_USER_SWAP_CREATURE(from.cData.id, to.cData.id);
        return true;
    }

    public void SwapCreatureInTeams(string fromName, string toName)
    {
        // Both creatures must be in the team and differ; they exchange positions, so swapping A
        // and C in [A, B, C] gives [C, B, A].
        int from = teamCreatures.FindIndex(x => x.name == fromName);
        int to = teamCreatures.FindIndex(x => x.name == toName);
        if (from < 0 || to < 0 || from == to)
            return;

        UserCreature creature = teamCreatures[from];
        teamCreatures[from] = teamCreatures[to];
        teamCreatures[to] = creature;
        SaveTeam();
        // creature is the one first at from and teamCreatures[from] now holds the one first at to,
        // so the request gets the ids in the order of the names passed.
        ApiSender.Instance.P_USER_SWAP_CREATURE(creature.cData.id, teamCreatures[from].cData.id);
    }

    #endregion

    #region Chests

    public void ClearChests()
    {
        HasChestList.Clear();
    }

    public UserChest GetChest(int slot)
    {
        UserChest chest;
        return HasChestList.TryGetValue(slot, out chest) ? chest : null;
    }

    public bool IsChestSlotAvailable()
    {
        // Only keys 0 to ChestSlotCnt - 1 count: with 4 slots and chests in 0, 1 and 3, slot 2 is
        // free and the result is true.
        for (int i = 0; i < ChestSlotCnt; i++)
            if (GetChest(i) == null) return true;
        return false;
    }

    /// <summary>
    /// Chests whose unlock time has passed become available; the slots are then redrawn.
    /// </summary>
    public void ReloadChestSlots()
    {
        foreach (var chest in HasChestList.Values)
        {
            // Only chests whose unlock was started are checked, against the unlock time plus the
            // chest's cooltime in seconds, in UTC; nothing here sets available back to false.
            if (chest.unlocking && DateTime.UtcNow >= chest.unlockedTime.AddSeconds(chest.cData.cooltime))
                chest.available = true;
        }
        // Fires even when no chest changed, so the slots always redraw.
        UnityEventManager.TriggerEvent("ReloadGacha");
    }

    /// <summary>
    /// Starts the slot's timed unlock; the server's request time starts the countdown.
    /// </summary>
    public void UnlockChest(int slot)
    {
        ApiSender.Instance.P_USER_UNLOCK_CHEST(slot, recv =>
        {
            int errno = (int)recv["errno"].n;
            UserChest chest = GetChest(slot);
            // A failed request leaves the chest unchanged; an OK reply for a slot that has emptied
            // meanwhile only redraws.
            if (errno == ReturnCode.OK && chest != null)
            {
                // The reply's request time is parsed, made UTC and passed through
                // TimeManager.ToServerDate before it becomes the chest's unlock time; name and
                // tier are kept.
                DateTime requested = DateTime.Parse(recv["info"]["open_request_datetime2"].str).ToUniversalTime();
                chest.From(chest.cData.name, chest.tierBonus, TimeManager.ToServerDate(requested));
                SaveChests();
            }
            else if (errno == ReturnCode.ERR_NETWORK)
                WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
            else if (errno != ReturnCode.OK)
                WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_INVALID_CHEST");
            // Runs for every reply, success or not.
            UnityEventManager.TriggerEvent("ReloadGacha");
        });
    }

    public void UnlockEndChest(int slot)
    {
        UserChest chest = GetChest(slot);
        if (chest == null) return;
        chest.available = true;
        SaveChests();
    }

    /// <summary>
    /// Opens the slot's chest for gemCost gems (0 once unlocked): the slot empties and the chest
    /// opening plays the reply's rewards.
    /// </summary>
    public void OpenSlotChest(string chestName, int slot, int gemCost, Action<bool> callback)
    {
        ApiSender.Instance.P_USER_GACHA_OPEN_IN_SLOT(slot, gemCost, recv =>
        {
            int errno = (int)recv["errno"].n;
            // Only errno 0 empties the slot and plays the opening; every other code shows a
            // warning and keeps the chest, and in both cases the slots redraw and callback gets
            // the success flag.
            if (errno == 0)
            {
                // The slot is freed before the redraw at the end, so it shows empty.
                HasChestList.Remove(slot);
                SaveChests();
                GachaStage.Show(chestName);
                QuestManager.Instance.Complete(QuestDef.QUEST_OPEN_GACHA);
            }
            else if (errno == -2005)
                WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_NOT_ENOUGH_GEM");
            else if (errno == -1)
                WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
            else
                WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_INVALID_CHEST");

            UnityEventManager.TriggerEvent("ReloadGacha");
            if (callback != null) callback(errno == 0);
        });
    }

    /// <summary>
    /// Ten cleared stages pay for the star chest: the server puts it in a free slot and it opens at
    /// once, for free.
    /// </summary>
    public void OpenPvEStarChest(string chestName, Action<bool> callback)
    {
        ApiSender.Instance.P_USER_ADD_CHEST_WITH_STAR(recv =>
        {
            int errno = (int)recv["errno"].n;
            if (errno != ReturnCode.OK)
            {
                if (errno == ReturnCode.ERR_NETWORK)
                    WarningPopup.Open("ERROR_TITLE_CONNECTION", "ERROR_CONNECTION_CHEST");
                else
                    WarningPopup.Open("ERROR_TITLE_GENERAL", "ERROR_INVALID_CHEST");
                // A failed request changes no counters and adds no chest.
                if (callback != null) callback(false);
                return;
            }

            // The reward stage follows the chest count: the third star chest sets PvEStageRewardNo
            // to 30.
            PvERewardCnt++;
            PvEStageRewardNo = PvERewardCnt * 10;
            SavePvE();
            // The chest is placed in the slot the server chose, with time 0, so OpenSlotChest has
            // an entry to remove; it opens for 0 gems.
            UserChest chest = new UserChest();
            chest.From(AccountManager.NewChestName, AccountManager.NewTierBonus, 0L);
            HasChestList[AccountManager.NewChestSlotNumber] = chest;
            OpenSlotChest(AccountManager.NewChestName, AccountManager.NewChestSlotNumber, 0, success =>
            {
                // The star counter is redrawn with the lower star count whether or not the opening
                // succeeded.
                if (UICollectStar.Instance != null)
                    UICollectStar.Instance.Reload();
                if (callback != null) callback(success);
            });
        });
    }

    /// <summary>
    /// The next creature of the last opening not yet shown: one per creature step of the opening.
    /// </summary>
    public GachaCreature GetOpenGachaCreature()
    {
        // The list is used as a queue: first in, first out, null once empty.
        if (openGachaCreatures.Count == 0) return null;
        GachaCreature creature = openGachaCreatures[0];
        openGachaCreatures.RemoveAt(0);
        return creature;
    }

    #endregion
}
