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
    public int PvERewardCnt;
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
    public PvPResults UnCommitedPvPResults = new PvPResults();

    // Trophy quests
    public int TrophyCnt1;
    public int TrophyCnt2;
    public long TrophyQuestStarttime1;
    public long TrophyQuestStarttime2;
    public TrophyQuest[] hasTrophyQuests = { new TrophyQuest(), new TrophyQuest() };

    // Hearts
    public int Heart;
    public DateTime LastHeartChargeTime;
    public List<int> HeartUseSeq = new List<int>();

    // Creatures
    public List<UserCreature> hasCreatures = new List<UserCreature>();
    public List<UserCreature> teamCreatures = new List<UserCreature>();

    // Chests, by slot number
    public int ChestSlotCnt;
    public Dictionary<int, UserChest> HasChestList = new Dictionary<int, UserChest>();

    // The last opened gacha
    public List<GachaCreature> openGachaCreatures = new List<GachaCreature>();
    public int openGachaGold;
    public int openGachaGem;

    public bool IsBTester
    {
        get { throw new NotImplementedException(); }
    }

    public bool IsUnlockedDuel
    {
        get { throw new NotImplementedException(); }
    }

    public bool HasFTUEUnlockDuel
    {
        get { throw new NotImplementedException(); }
    }

    public bool HasFTUEGacha
    {
        get { throw new NotImplementedException(); }
    }

    public bool HasFTUEUpgade
    {
        get { throw new NotImplementedException(); }
    }

    public bool HasFTUEArena
    {
        get { throw new NotImplementedException(); }
    }

    public bool QualifyRoundStarted
    {
        get { throw new NotImplementedException(); }
        set { throw new NotImplementedException(); }
    }

    public bool QualifyRoundCompleted
    {
        get { throw new NotImplementedException(); }
        set { throw new NotImplementedException(); }
    }

    public string HeartSeqStr
    {
        get { throw new NotImplementedException(); }
    }

    public bool HasCurrentUnlocking
    {
        get { throw new NotImplementedException(); }
    }

    #region Persistence

    public void LoadFromFile()
    {
        throw new NotImplementedException();
    }

    public void SaveExp()
    {
        throw new NotImplementedException();
    }

    public void SaveCurrency()
    {
        throw new NotImplementedException();
    }

    public void SaveMedal()
    {
        throw new NotImplementedException();
    }

    public void SavePackagNo()
    {
        throw new NotImplementedException();
    }

    public void SavePvE()
    {
        throw new NotImplementedException();
    }

    public void SavePvPTier()
    {
        throw new NotImplementedException();
    }

    public void SavePvPWinCount()
    {
        throw new NotImplementedException();
    }

    public void SavePvPResults()
    {
        throw new NotImplementedException();
    }

    public void SaveTrophyQuests()
    {
        throw new NotImplementedException();
    }

    public void SaveFtueComplete()
    {
        throw new NotImplementedException();
    }

    public void SaveHeart()
    {
        throw new NotImplementedException();
    }

    public void SaveTeam()
    {
        throw new NotImplementedException();
    }

    public void SaveCreature(UserCreature creature)
    {
        throw new NotImplementedException();
    }

    public void SaveCreatures()
    {
        throw new NotImplementedException();
    }

    public void SaveChests()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Currency

    public void AddGold(int gold)
    {
        throw new NotImplementedException();
    }

    public void AddGem(int gem)
    {
        throw new NotImplementedException();
    }

    public void UseGold(int gold)
    {
        throw new NotImplementedException();
    }

    public void UseGem(int gem)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region PvE / PvP

    public void AddPvEStage()
    {
        throw new NotImplementedException();
    }

    public void AddUnCommitedPvP(bool win, int getDiamond, int getStar, int getMedal, int getGold)
    {
        throw new NotImplementedException();
    }

    public void ReloadPvP()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Hearts

    public void UpdateHeart()
    {
        throw new NotImplementedException();
    }

    public bool ConsumeHeart()
    {
        throw new NotImplementedException();
    }

    public void RestoreHeart()
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Creatures

    public void AddCreature(string name, int count, int level = 1)
    {
        throw new NotImplementedException();
    }

    public void RemoveCreatures()
    {
        throw new NotImplementedException();
    }

    public void AddTeam(int creatureLevelId)
    {
        throw new NotImplementedException();
    }

    public void RemoveTeam(int creatureLevelId)
    {
        throw new NotImplementedException();
    }

    public List<UserCreature> GetTeams()
    {
        throw new NotImplementedException();
    }

    public UserCreature GetTeam(string name)
    {
        throw new NotImplementedException();
    }

    public UserCreature GetCreature(string name)
    {
        throw new NotImplementedException();
    }

    public UserCreature GetCreature(int creatureLevelId)
    {
        throw new NotImplementedException();
    }

    public List<UserCreature> GetUnlockedCreatures()
    {
        throw new NotImplementedException();
    }

    public int GetUnlockedCreatureCnt()
    {
        throw new NotImplementedException();
    }

    public void EquipCreature(string name)
    {
        throw new NotImplementedException();
    }

    public bool SwapCreature(string fromName, string toName)
    {
        throw new NotImplementedException();
    }

    public void SwapCreatureInTeams(string fromName, string toName)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region Chests

    public void ClearChests()
    {
        throw new NotImplementedException();
    }

    public UserChest GetChest(int slot)
    {
        throw new NotImplementedException();
    }

    public bool IsChestSlotAvailable()
    {
        throw new NotImplementedException();
    }

    public void ReloadChestSlots()
    {
        throw new NotImplementedException();
    }

    public void UnlockChest(int slot)
    {
        throw new NotImplementedException();
    }

    public void UnlockEndChest(int slot)
    {
        throw new NotImplementedException();
    }

    public void OpenSlotChest(string chestName, int slot, int gemCost, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public void OpenPvEStarChest(string chestName, Action<bool> callback)
    {
        throw new NotImplementedException();
    }

    public GachaCreature GetOpenGachaCreature()
    {
        throw new NotImplementedException();
    }

    #endregion
}
