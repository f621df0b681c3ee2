/// <summary>
/// Tile kinds; NONE is the zero default for a tile left unset.
/// </summary>
public enum TILE_TYPE
{
    NONE,
    DARK_TILE,
    LIGHT_TILE
}
