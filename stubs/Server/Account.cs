// The game server stand-in: the in-memory accounts, one per player (the state the HTTP commands read and change).
using System;
using System.Collections.Generic;

namespace Server
{
    public class Account
    {
        public long UserId, AccountId;
        public string Npsn, Name;
        public int Level = 1, Exp, Gold, Gems, Stars, PveStage, PveRewardCnt, PvpWin, PvpLoss, Medals, AccMedals;
        public int FtueCompleted, FtueChestCnt, BuyPackageNo, ChestSlotCnt = GameServer.ChestSlots, TrophyCnt1, TrophyCnt2;
        public int Hearts = GameServer.MaxHeart, ChestOrder, ChestOrderCycle, NextMapId = 1;
        /// <summary>A PvE stage was started (2301) and not yet finished (2302) or restored (2305).</summary>
        public bool PveStarted;
        public long TrophyStart1, TrophyStart2;
        public DateTime RegDate, LoginDate, HeartTime, QuestIssue = DateTime.MinValue;
        public List<OwnedCreature> Creatures = new List<OwnedCreature>();
        public SlotChest[] Chests = new SlotChest[GameServer.ChestSlots];
        public List<DailyQuest> Quests = new List<DailyQuest>();

        public OwnedCreature Creature(string name) => Creatures.Find(c => c.Name == name);
    }

    public class OwnedCreature
    {
        public string Name;
        public int Level = 1, Count, ActiveIdx;
    }

    public class SlotChest
    {
        public int RowId, TierBonus;
        public string Name;
        public DateTime? UnlockStart;
    }

    public class DailyQuest
    {
        public int QId, MapId;
        public DateTime Issued;
    }
}
