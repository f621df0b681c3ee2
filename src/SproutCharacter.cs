/*
 * Holds one battle side's creature team and its HP bookkeeping. Reload sets the starting state:
 * TotalHp and BarrierHp from Creature defaults, each creature's HP from its HPData entry, the
 * attack layout list and its block sum, and the first creature as current. During play, AddHp
 * raises CurrentTotalHp up to MaxHp. AddDamage lowers CurrentTotalHp and, once it is already zero,
 * drains the barrier instead. SetOverTimeHP scales the HP values down. SetNextAttackLayouts
 * rotates the current creature on each attack, while KillCreature moves to the next slot and loads
 * that creature's layouts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SproutCharacter
{
    public const int AI_CHAR_ID = 999;
    public const int INVALID_INDEX = 99;

    public string userId = null;
    public string userName = null;
    public int charId = 0;
    public int medal = 0;           // medal

    public int MaxHp;               // HP
    public int TotalHp;             // attack layout total count
    public int BarrierHp;           // Barrier
    public int CurrentTotalHp;      // attack layout current count
    /// <summary>
    /// Reload sets this to the sum of currentAttackLayouts, e.g. layouts {3, 4, 5} give 12.
    /// </summary>
    public int CurrentAttackBlock = 0;
    /// <summary>
    /// 0 after Reload; KillCreature sets it to the next creature's index, or to 3 once the last
    /// creature in the list is killed.
    /// </summary>
    public int CurrentCreatureSlot = 0;

    /// <summary>
    /// HPData layouts are copied into a new list, but Reload may instead assign LevelLoader's
    /// objLayerData list itself.
    /// </summary>
    public List<int> currentAttackLayouts = null;

    public int TotalDamages = 0;    // Total damages for results

    #region creature
    public List<UserCreature> userCreatures = new List<UserCreature>();
    private UserCreature _currentCreature = null;
    /// <summary>
    /// Counts attacks for the creature rotation; Reload does not reset it.
    /// </summary>
    private int _currentAttackIndex = 0;

    public bool IsCurrentMaxHp
    {
        get
        {
            if (CurrentTotalHp == MaxHp)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Follows the attack count rather than CurrentCreatureSlot, e.g. attack index 4 with 3
    /// creatures gives 1, so after KillCreature the two can differ.
    /// </summary>
    public int CurrentCreatureIndex
    {
        get
        {
            if (userCreatures.Count == 0)
                return -1;

            return _currentAttackIndex % userCreatures.Count;
        }
    }

    /// <summary>
    /// The current-creature getters fall back to an empty string or 0 when Reload found no
    /// creatures.
    /// </summary>
    public string CurrentCreatureModel
    {
        get
        {
            if (_currentCreature != null)
                return _currentCreature.cData.model;

            return string.Empty;
        }
    }

    public string CurrentCreatureName
    {
        get
        {
            if (_currentCreature != null)
                return _currentCreature.cData.Title;

            return string.Empty;
        }
    }

    public int CurrentAttack
    {
        get
        {
            if (_currentCreature != null)
                return _currentCreature.cData.attack;

            return 0;
        }
    }

    public int CurrentDefense
    {
        get
        {
            if (_currentCreature != null)
                return _currentCreature.cData.defense;

            return 0;
        }
    }

    /// <summary>
    /// True if any team creature's cData.type matches exactly, using case-sensitive string
    /// equality.
    /// </summary>
    public bool HasColor(string strColor)
    {
        for (int i = 0; i < userCreatures.Count; i++)
        {
            if (userCreatures[i].cData.type.Equals(strColor))
                return true;
        }

        return false;

    }

    public bool HasType(string strType)
    {
        for (int i = 0; i < userCreatures.Count; i++)
        {
            if (userCreatures[i].cData.archetype.Equals(strType))
                return true;
        }

        return false;

    }
    /// <summary>
    /// check if all creatures in collection have unique attack type in arena team
    /// </summary>
    /// <returns>true if all three creatures have different attack types, otherwise false</returns>
    public bool IsAllDifferentType()
    {
        // A team that is smaller than Configure.MAX_TEAM returns false even when its types are
        // distinct.
        if (userCreatures.Count != Configure.MAX_TEAM)
            return false;

        List<string> types = new List<string>();

        //check unique attack types
        for (int i = 0; i < userCreatures.Count; i++)
        {
            string strType = userCreatures[i].cData.archetype;
            if (types.Contains(strType))
                return false;

            types.Add(strType);
        }

        return true;
    }
    #endregion

    /// <summary>
    /// called after attack successful
    /// </summary>
    /// <param name="damage">HP up damage</param>
    public void AddHp(int damage)
    {
        // TotalDamages counts the full amount even when the cap discards part of it, e.g. HP 490
        // of 500 plus 20 gives HP 500 and adds 20 to TotalDamages.
        TotalDamages += damage;
        CurrentTotalHp += damage;

        if (CurrentTotalHp > MaxHp)
            CurrentTotalHp = MaxHp;
    }

    /// <summary>
    /// called after hitted
    /// </summary>
    /// <param name="damage">HP down damage</param>
    /// <returns>return true if total HP and Barrier become 0, otherwise, returns false</returns>
    public bool AddDamage(int damage)
    {
        // The barrier is only hit once HP is already 0, so the hit that reaches 0 never spills
        // over. For example, HP 5 and damage 10 gives HP 0 and returns false, and a following hit
        // of 1 against barrier 1 returns true. After the barrier reaches 0, hits take the HP path
        // and return false.
        if (CurrentTotalHp == 0 && BarrierHp > 0)
        {
            BarrierHp -= damage;
            if (BarrierHp <= 0)
            {
                BarrierHp = 0;
                return true;
            }
            else
                return false;
        }

        CurrentTotalHp -= damage;

        if (CurrentTotalHp <= 0)
            CurrentTotalHp = 0;

        return false;
    }

    /// <summary>
    /// called after creature died(HP is 0)
    /// </summary>
    /// <param name="creatureIndex"></param>
    /// <returns>return target creature index, if target is -1, it means all creatures did died.</returns>
    public int KillCreature(int creatureIndex)
    {
        // -1 is returned only when creatureIndex lies outside the list, in which case nothing
        // changes.
        int nTarget = -1;

        // find cCreature by index
        for (int i = 0; i < userCreatures.Count; i++)
        {
            if (i == creatureIndex)
            {
                userCreatures[i].killed = true;
                nTarget = i;
                break;
            }
        }

        if (nTarget == -1)
            return nTarget;

        // _currentAttackIndex is left unchanged here, so SetNextAttackLayouts keeps rotating
        // independently of the slot chosen.
        if (nTarget + 1 < userCreatures.Count)
        {
            _currentCreature = userCreatures[nTarget + 1];
            CurrentCreatureSlot = nTarget + 1;

            HPData hpData = HPData.Get(_currentCreature.cData.attack_layout);
            if (hpData != null)
            {
                currentAttackLayouts = new List<int>(hpData.layouts);
            }
        }
        else
        {
            CurrentCreatureSlot = 3;
        }

        return nTarget;
    }

    /// <summary>
    /// Needs a non-empty team, because the modulo by zero would throw; with 3 creatures the index
    /// cycles 1, 2, 0, 1.
    /// </summary>
    public void SetNextAttackLayouts()
    {
        _currentAttackIndex++;
        _currentCreature = userCreatures[ _currentAttackIndex % userCreatures.Count  ];

        HPData hpData = HPData.Get(_currentCreature.cData.attack_layout);
        if (hpData != null)
        {
            currentAttackLayouts = new List<int>(hpData.layouts);
        }
    }

    public void SetOverTimeHP()
    {
        // Each value shrinks to 80% rounded up, e.g. 333 becomes 267 and 1 stays 1, so this never
        // brings HP to 0; the barrier is untouched.
        CurrentTotalHp = Mathf.CeilToInt(CurrentTotalHp * 0.8f);
        TotalHp = Mathf.CeilToInt(TotalHp * 0.8f);           // 行動⇔攻撃層で使用する合計値
        MaxHp = Mathf.CeilToInt(MaxHp * 0.8f);
    }

    /// <summary>
    /// reload after succeed to connect
    /// </summary>
    public void Reload()
    {
        // TotalHp is reset to the fixed default regardless of the creatures' HPData totals, which
        // only go to each creature's currentHP.
        TotalHp = Creature.DEFAULT_HP;
        BarrierHp = Creature.DEFAULT_BARRIER_HP;

        // reload creaure data with server data
        for (int i = 0; i < userCreatures.Count; i++)
        {
            HPData hpData = HPData.Get(userCreatures[i].cData.attack_layout);
            if (hpData != null)
            {
                // An existing list is kept, so only the first creature with HPData supplies
                // layouts when none are set.
                if (currentAttackLayouts == null)
                {
                    currentAttackLayouts = new List<int>(hpData.layouts);
                }
                userCreatures[i].currentHP = hpData.total;
            }
        }

        // When ZenbeVik.IsSeeSawPlay is false, the level loader's list replaces whatever the loop
        // chose.
        if (!ZenbeVik.IsSeeSawPlay)
        {
            currentAttackLayouts = LevelLoader.Instance.objLayerData;
        }

        if (currentAttackLayouts != null)
        {
            // Cleared first, so calling Reload again recomputes the sum instead of adding to it.
            CurrentAttackBlock = 0;
            for (int i = 0; i < currentAttackLayouts.Count; i++)
            {
                CurrentAttackBlock += currentAttackLayouts[i];
            }
        }

        // MaxHp is not touched here, so IsCurrentMaxHp depends on what it was set to elsewhere.
        CurrentTotalHp = TotalHp;

        if (userCreatures.Count > 0)
        {
            _currentCreature = userCreatures[0];
        }
        else
            _currentCreature = null;

        CurrentCreatureSlot = 0;
    }
}
