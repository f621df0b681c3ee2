/// <summary>
/// A creature won from a chest: getCount cards now, on top of totalCount owned before.
/// </summary>
public class GachaCreature
{
    public string name;
    public CreatureData cData;
    public int getCount;
    public int totalCount;
    public int level;
    public string title;

    /// <summary>
    /// Built before the cards are added, so the owned creature still shows the count before.
    /// </summary>
    public GachaCreature(string name, int count)
    {
        UserCreature creature = AccountManager.CurrentUser.hasCreatures.Find(c => c.name.Equals(name));
        this.name = name;
        this.getCount = count;
        this.totalCount = creature.count;
        this.level = creature.level;
        this.cData = creature.cData;
        this.title = creature.Title;
    }
}
