/*
 * Keeps the current match's settings and clock in static fields shared across the game. SetMode
 * prepares a match: it clears the reward, limit, see-saw flags, gem pool and timers, takes
 * per-stage settings from PvEData.Current for PvE, and reads duel phase lengths from
 * Configure.Instance for every mode. MatchDuration is not advanced here; the time properties
 * compare it with PvETimeLeft, or with the two duel phases when IsSeeSawDuel is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZenbeVik
{
    // 싱글, 멀티
    static public bool IsSinglePlay = true;
    static public bool WithAI = false;
    // 플레이 모드
    static public PLAY_TYPE CurrentMode = PLAY_TYPE.PVP;
    // 플레이 방식
    static public LIMIT_TYPE LimitType = LIMIT_TYPE.NONE;
    static public bool IsSeeSawDuel = false;
    static public bool IsSeeSawSingle = false;
    static public bool HasBlobMonster = false;
    // 사용 가능 첫 젬
    static public List<ITEM_TYPE> AvailableGems = new List<ITEM_TYPE>();
    // 테스트 모드
    static public bool IsTestMode = false;
    // 업적
    static public string NewCreatureReward = string.Empty;

    // 경기 공통
    static public bool MatchPaused = false;
    static public float MatchDuration = 0.0f;
    static public float MatchStartSec = 0.0f;
    static public float MatchEndSec = 0.0f;
    static public float MatchPauseSec = 0.0f;

    // PvE
    static public float PvETimeLeft = 0.0f;
    // Duel
    static public float DuelPlayTimeLeft = 90.0f;
    static public float DuelOverTimeLeft = 90.0f;
    static public int MovesLeft = 0;



    /// <summary>
    /// Every mode defaults to a see-saw duel with all six plain gems, and only PvE overrides these
    /// from PvEData.Current, which must be set first. IsSinglePlay, WithAI and PvETimeLeft are not
    /// assigned here and keep their previous values.
    /// </summary>
    static public void SetMode(PLAY_TYPE mode, bool bTestMode = false)
    {
        NewCreatureReward = string.Empty;
        LimitType = LIMIT_TYPE.NONE;

        IsSeeSawDuel = true;
        IsSeeSawSingle = false;

        HasBlobMonster = false;

        IsTestMode = bTestMode;
        AvailableGems.Clear();

        if(mode == PLAY_TYPE.PVE)
        {
            LimitType = PvEData.Current.limit_type;
            IsSeeSawDuel = PvEData.Current.IsBossPvE();
            IsSeeSawSingle = PvEData.Current.IsDamagePvE();

            HasBlobMonster = PvEData.Current.HasBlobMonster();

            // Walks ItemDef.Get(0) through Get(5) and keeps those absent from removeGems; a stage
            // removing GEM_SOLAR leaves five, and removing all six leaves the pool empty.
            for (int i = 0; i < ItemDef.MAX_GEM_TYPE; ++i)
            {
                ITEM_TYPE itemType = ItemDef.Get(i);
                if (!PvEData.Current.removeGems.Contains(itemType))
                    AvailableGems.Add(itemType);
            }
        }
        else
        {
            AvailableGems.Add(ITEM_TYPE.GEM_WIND);
            AvailableGems.Add(ITEM_TYPE.GEM_LIFE);
            AvailableGems.Add(ITEM_TYPE.GEM_WARMTH);
            AvailableGems.Add(ITEM_TYPE.GEM_SOLAR);
            AvailableGems.Add(ITEM_TYPE.GEM_WATER);
            AvailableGems.Add(ITEM_TYPE.GEM_EARTH);
        }    

        CurrentMode = mode;

        MatchPaused = false;
        MatchDuration = 0.0f;
        MatchStartSec = 0.0f;
        MatchEndSec = 0.0f;
        MatchPauseSec = 0.0f;

        DuelPlayTimeLeft = Configure.Instance.overtimeStart;
        DuelOverTimeLeft = Configure.Instance.overtimeEnd;

        MovesLeft = 0;
    }

    /// <summary>
    /// The comparison is strict: with 90 s of play and 90 s of overtime, a MatchDuration of 180 is
    /// still in time and 180.1 is over. Non-duel play checks PvETimeLeft alone.
    /// </summary>
    static public bool IsTimeOver
    {
        get {
            if(IsSeeSawDuel == false)
            {
                if (MatchDuration > PvETimeLeft)
                    return true;

                return false;
            }

            if (MatchDuration > DuelPlayTimeLeft + DuelOverTimeLeft)
                return true;

            return false;
        }
    }

    static public bool IsDuelOverTime
    {
        get
        {
            if (MatchDuration > DuelPlayTimeLeft)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Never negative. A duel counts down the regular phase first, then the combined total: with 90
    /// and 90, a MatchDuration of 30 gives 60, exactly 90 gives 0, and 120 gives 60 of overtime
    /// left.
    /// </summary>
    static public float CurrentTimeLeft
    {
        get
        {
            if (IsSeeSawDuel == false)
            {
                if (MatchDuration > PvETimeLeft)
                    return 0.0f;
                return PvETimeLeft - MatchDuration;
            }

            if (MatchDuration > DuelPlayTimeLeft + DuelOverTimeLeft)
                return 0.0f;
            if (MatchDuration > DuelPlayTimeLeft)
                return DuelPlayTimeLeft + DuelOverTimeLeft - MatchDuration;
            return DuelPlayTimeLeft - MatchDuration;
        }
    }

    static public bool IsPvE { get { return CurrentMode == PLAY_TYPE.PVE; } }
    /// <summary>
    /// Derived from CurrentMode only and independent of the IsSinglePlay field.
    /// </summary>
    static public bool IsSingle { get { return CurrentMode == PLAY_TYPE.PVE || 
        CurrentMode == PLAY_TYPE.PVP_QUALIFY; } }

    static public bool IsSeeSawPlay { get { return IsSeeSawDuel || IsSeeSawSingle; } }
}
