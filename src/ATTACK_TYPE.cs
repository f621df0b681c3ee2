/// <summary>
/// HPData casts Random.Range(0, 3) to this, so the three values are 0, 1 and 2.
/// </summary>
public enum ATTACK_TYPE
{
    ATTACK_CREATURE1 = 0,
    ATTACK_CREATURE2 = 1,
    ATTACK_CREATURE3 = 2,
}
