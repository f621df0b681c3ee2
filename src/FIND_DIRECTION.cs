/// <summary>
/// For Node.FindMatches and PredictMatches, NONE checks both lines, while ROW or COLUMN checks only
/// that one.
/// </summary>
public enum FIND_DIRECTION
{
    NONE,
    ROW,
    COLUMN
}
