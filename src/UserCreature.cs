using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A creature the player (or a stage) holds: its name, level and card count.
/// </summary>
public class UserCreature
{
    public string name;
    public int level;
    public int count;
    public int currentHP;
    public bool killed;
    private bool _isNew;

    public UserCreature(string name, int count, int level)
    {
        this.name = name;
        this.count = count;
        this.level = level;
    }

    /// <summary>
    /// The creature table row for this name and level.
    /// </summary>
    public CreatureData cData {
        get { return CreatureData.Get(name, level); }
    }

    public string Title {
        get { return cData.Title; }
    }

    /// <summary>
    /// Found since the player last looked at it: the creature list badges it.
    /// </summary>
    public bool IsNew {
        get { return _isNew; }
    }

    public void SetNew(bool isNew)
    {
        _isNew = isNew;
    }

    public void LevelUp()
    {
        level++;
    }

    public UserCreature Copy()
    {
        return (UserCreature)MemberwiseClone();
    }
}
