using System;

/// <summary>
/// A chest in a slot. unlockedTime is when its unlock was requested (UTC); it can be opened once
/// the chest's cooltime has passed since then.
/// </summary>
public class UserChest
{
    public ChestData cData;
    public int tierBonus;
    public bool unlocking;
    public bool available;
    public DateTime unlockedTime;

    public void From(string name, int tierBonus, DateTime openRequest)
    {
        this.cData = ChestData.Get(name, tierBonus);
        this.tierBonus = tierBonus;
        this.unlocking = true;
        this.unlockedTime = openRequest;
    }

    /// <summary>
    /// openRequest is in Unix seconds; 0 means no unlock was requested.
    /// </summary>
    public void From(string name, int tierBonus, long openRequest)
    {
        this.cData = ChestData.Get(name, tierBonus);
        this.tierBonus = tierBonus;
        this.unlocking = openRequest > 0;
        this.unlockedTime = DateTimeOffset.FromUnixTimeSeconds(openRequest).UtcDateTime;
    }
}
