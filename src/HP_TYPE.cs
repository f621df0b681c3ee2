/// <summary>
/// Consecutive and ascending: HPBlock steps to the next with type + 1.
/// </summary>
public enum HP_TYPE
{
    HP_1,
    HP_2,
    HP_3,
    HP_4,
}
