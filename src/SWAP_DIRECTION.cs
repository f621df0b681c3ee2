/// <summary>
/// Directions a swap can take; NONE, the first member, is the zero default.
/// </summary>
public enum SWAP_DIRECTION
{
    NONE,
    LEFT,
    RIGHT,
    TOP,
    BOTTOM
}
