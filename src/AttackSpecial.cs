/// <summary>
/// Attack specials; the value is the "attacks" table id.
/// </summary>
public enum AttackSpecial
{
    NONE = 0,
}
