/// <summary>
/// Gacha reward kinds: None (the default 0), Gold, Gem and Creature.
/// </summary>
public enum GachaResult
{
    None,
    Gold,
    Gem,
    Creature
}
