/// <summary>
/// Achievement kinds; NONE, the only value, is also the default 0.
/// </summary>
public enum AchievementType
{
    NONE
}
