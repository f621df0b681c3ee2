/*
 * Classifies board item types and converts between types and colours, using pure static checks of
 * an ITEM_TYPE against fixed sets of enum members. Callers can ask whether a piece matches, swaps,
 * moves, reacts to a click, or breaks under HP damage or a rainbow, without holding any state.
 * Colours are small ints: COLOR_NONE at 0, six real colours at 1 to 6, and COLOR_MAX one past the
 * last. GetColor maps any coloured type down to its colour, and the Get*Gem overloads build a
 * plain, column, row, bomb or zapped type from a colour or a plain gem, falling back to
 * ITEM_TYPE.NONE.
 */
using UnityEngine;

public class ItemDef
{
    /// <summary>
    /// This equals the number of real colours, COLOR_WIND to COLOR_EARTH. ZenbeVik.SetMode calls
    /// Get this many times.
    /// </summary>
    public const int MAX_GEM_TYPE = 6;

    /// <summary>
    /// GetColor returns this for every type without a colour, such as rainbow, single powers, stone
    /// and obstacles.
    /// </summary>
    public const int COLOR_NONE = 0;
    public const int COLOR_WIND = 1;
    public const int COLOR_LIFE = 2;
    public const int COLOR_WARMTH = 3;
    public const int COLOR_SOLAR = 4;
    public const int COLOR_WATER = 5;
    public const int COLOR_EARTH = 6;
    /// <summary>
    /// One past COLOR_EARTH, so a loop from COLOR_WIND while below COLOR_MAX visits the six real
    /// colours; the colour-to-type methods return NONE for it.
    /// </summary>
    public const int COLOR_MAX = 7;


    /// <summary>
    /// Adds order to GEM_WIND's underlying integer, so Get(0) is GEM_WIND. There is no range check,
    /// and the type reached for larger orders depends only on member order in the ITEM_TYPE
    /// declaration.
    /// </summary>
    static public ITEM_TYPE Get(int order)
    {
        return ITEM_TYPE.GEM_WIND + order;
    }

    /// <summary>
    /// Inverse of Get: subtracts GEM_WIND's value, so GetIndex(Get(n)) is n for any n, and a type
    /// declared before GEM_WIND gives a negative index.
    /// </summary>
    static public int GetIndex(ITEM_TYPE type)
	{
        return type - ITEM_TYPE.GEM_WIND;
	}

    /// <summary>
    /// True only for the six plain gems; their zapped and power forms return false.
    /// </summary>
    static public bool IsNormal(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WATER || t == ITEM_TYPE.GEM_LIFE || t == ITEM_TYPE.GEM_EARTH ||
            t == ITEM_TYPE.GEM_WIND || t == ITEM_TYPE.GEM_WARMTH || t == ITEM_TYPE.GEM_SOLAR)
            return true;

        return false;
    }

    static public bool IsZapped(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_ZAPPED_WATER || t == ITEM_TYPE.GEM_ZAPPED_LIFE || t == ITEM_TYPE.GEM_ZAPPED_EARTH ||
            t == ITEM_TYPE.GEM_ZAPPED_WIND || t == ITEM_TYPE.GEM_ZAPPED_WARMTH || t == ITEM_TYPE.GEM_ZAPPED_SOLAR)
            return true;

        return false;
    }

    static public bool IsAbility(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_ABILITY1 || t == ITEM_TYPE.GEM_ABILITY2 || t == ITEM_TYPE.GEM_ABILITY3)
            return true;

        return false;
    }

    static public bool IsWildWeed(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WILD_WEED)
            return true;

        return false;
    }

    static public bool IsStone(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_STONE)
            return true;

        return false;
    }

    /// <summary>
    /// Nine obstacle types. IsRainbowBreakable accepts only four of them, and Matchable rejects
    /// only boulder and freeze.
    /// </summary>
    static public bool IsObstacle(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.OBSTACLE_FIRE || t == ITEM_TYPE.OBSTACLE_GUARD || t == ITEM_TYPE.OBSTACLE_CLOUD || 
            t == ITEM_TYPE.OBSTACLE_BOULDER || t == ITEM_TYPE.OBSTACLE_FREEZE || t == ITEM_TYPE.OBSTACLE_STORM ||
            t == ITEM_TYPE.OBSTACLE_POISON || t == ITEM_TYPE.OBSTACLE_VOID || t == ITEM_TYPE.OBSTACLE_CAGE)
            return true;

        return false;
    }

    /// <summary>
    /// Eighteen types: a column, row and bomb form for each of the six colours. The colourless
    /// single powers and GEM_SINGLE_CROSS are excluded.
    /// </summary>
    static public bool IsColoredPower(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WIND_COL || t == ITEM_TYPE.GEM_LIFE_COL || t == ITEM_TYPE.GEM_WARMTH_COL ||
            t == ITEM_TYPE.GEM_SOLAR_COL || t == ITEM_TYPE.GEM_WATER_COL || t == ITEM_TYPE.GEM_EARTH_COL || 
            t == ITEM_TYPE.GEM_WIND_ROW || t == ITEM_TYPE.GEM_LIFE_ROW || t == ITEM_TYPE.GEM_WARMTH_ROW ||
            t == ITEM_TYPE.GEM_SOLAR_ROW || t == ITEM_TYPE.GEM_WATER_ROW || t == ITEM_TYPE.GEM_EARTH_ROW || 
            t == ITEM_TYPE.GEM_WIND_BOMB || t == ITEM_TYPE.GEM_LIFE_BOMB || t == ITEM_TYPE.GEM_WARMTH_BOMB ||
            t == ITEM_TYPE.GEM_SOLAR_BOMB || t == ITEM_TYPE.GEM_WATER_BOMB || t == ITEM_TYPE.GEM_EARTH_BOMB)
            return true;

        return false;
    }

    /// <summary>
    /// Only the colourless cross; IsColPower and IsRowPower both return false for it.
    /// </summary>
    static public bool IsCrossPower(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_SINGLE_CROSS)
            return true;

        return false;
    }

    /// <summary>
    /// GEM_SINGLE_COL plus the six coloured column gems, so this overlaps IsColoredPower on six
    /// members; IsRowPower and IsBombPower follow the same shape.
    /// </summary>
    static public bool IsColPower(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_SINGLE_COL || t == ITEM_TYPE.GEM_WIND_COL || t == ITEM_TYPE.GEM_LIFE_COL ||
            t == ITEM_TYPE.GEM_WARMTH_COL || t == ITEM_TYPE.GEM_SOLAR_COL || t == ITEM_TYPE.GEM_WATER_COL ||
            t == ITEM_TYPE.GEM_EARTH_COL)
            return true;

        return false;
    }

    static public bool IsRowPower(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_SINGLE_ROW || t == ITEM_TYPE.GEM_WIND_ROW || t == ITEM_TYPE.GEM_LIFE_ROW ||
            t == ITEM_TYPE.GEM_WARMTH_ROW || t == ITEM_TYPE.GEM_SOLAR_ROW || t == ITEM_TYPE.GEM_WATER_ROW ||
            t == ITEM_TYPE.GEM_EARTH_ROW)
            return true;

        return false;
    }

    static public bool IsBombPower(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_SINGLE_BOMB || t == ITEM_TYPE.GEM_WIND_BOMB || t == ITEM_TYPE.GEM_LIFE_BOMB ||
            t == ITEM_TYPE.GEM_WARMTH_BOMB || t == ITEM_TYPE.GEM_SOLAR_BOMB || t == ITEM_TYPE.GEM_WATER_BOMB ||
            t == ITEM_TYPE.GEM_EARTH_BOMB)
            return true;

        return false;
    }

    static public bool IsRainbow(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_RAINBOW)
            return true;

        return false;
    }

    /// <summary>
    /// Abilities plus the rainbow gem; it overlaps IsAbility and IsRainbow rather than adding
    /// types.
    /// </summary>
    static public bool IsSpecial(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_ABILITY1 || t == ITEM_TYPE.GEM_ABILITY2 || t == ITEM_TYPE.GEM_ABILITY3 || t == ITEM_TYPE.GEM_RAINBOW)
            return true;

        return false;
    }

    /// <summary>
    /// Works by exclusion: obstacles, zapped gems, abilities, wild weed and stone return false, and
    /// every other value returns true. So NONE, rainbow and all power gems count as breakable, and
    /// a newly added enum member is breakable here unless one of these checks is extended.
    /// </summary>
    static public bool IsHPBreakable(ITEM_TYPE t)
    {
        if (IsObstacle(t) || IsZapped(t) || IsAbility(t))
            return false;

        if (t == ITEM_TYPE.GEM_WILD_WEED || t == ITEM_TYPE.GEM_STONE)
            return false;

        return true;
    }

    /// <summary>
    /// Allow list of 34 types: six plain and six zapped gems, 18 coloured powers, and the fire,
    /// cage, poison and void obstacles. Single powers, cross, rainbow, abilities, weed, stone and
    /// the other five obstacles return false.
    /// </summary>
    static public bool IsRainbowBreakable(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WATER || t == ITEM_TYPE.GEM_LIFE || t == ITEM_TYPE.GEM_EARTH ||
            t == ITEM_TYPE.GEM_WIND || t == ITEM_TYPE.GEM_WARMTH || t == ITEM_TYPE.GEM_SOLAR ||
            t == ITEM_TYPE.GEM_ZAPPED_WATER || t == ITEM_TYPE.GEM_ZAPPED_LIFE || t == ITEM_TYPE.GEM_ZAPPED_EARTH ||
            t == ITEM_TYPE.GEM_ZAPPED_WIND || t == ITEM_TYPE.GEM_ZAPPED_WARMTH || t == ITEM_TYPE.GEM_ZAPPED_SOLAR || 
            t == ITEM_TYPE.GEM_WIND_COL || t == ITEM_TYPE.GEM_LIFE_COL || t == ITEM_TYPE.GEM_WARMTH_COL ||
            t == ITEM_TYPE.GEM_SOLAR_COL || t == ITEM_TYPE.GEM_WATER_COL || t == ITEM_TYPE.GEM_EARTH_COL ||
            t == ITEM_TYPE.GEM_WIND_ROW || t == ITEM_TYPE.GEM_LIFE_ROW || t == ITEM_TYPE.GEM_WARMTH_ROW ||
            t == ITEM_TYPE.GEM_SOLAR_ROW || t == ITEM_TYPE.GEM_WATER_ROW || t == ITEM_TYPE.GEM_EARTH_ROW ||
            t == ITEM_TYPE.GEM_WIND_BOMB || t == ITEM_TYPE.GEM_LIFE_BOMB || t == ITEM_TYPE.GEM_WARMTH_BOMB ||
            t == ITEM_TYPE.GEM_SOLAR_BOMB || t == ITEM_TYPE.GEM_WATER_BOMB || t == ITEM_TYPE.GEM_EARTH_BOMB
            || t == ITEM_TYPE.OBSTACLE_FIRE || t == ITEM_TYPE.OBSTACLE_CAGE || t == ITEM_TYPE.OBSTACLE_POISON || t == ITEM_TYPE.OBSTACLE_VOID)
            return true;

        return false;
    }

    /// <summary>
    /// Deny list: false for wild weed, rainbow, the single column, row and bomb, all six zapped
    /// gems, stone, boulder, freeze and the three abilities. Anything else returns true, including
    /// coloured powers, GEM_SINGLE_CROSS, NONE and the other seven obstacles.
    /// </summary>
    static public bool Matchable(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WILD_WEED || t == ITEM_TYPE.GEM_RAINBOW || t == ITEM_TYPE.GEM_SINGLE_COL ||
            t == ITEM_TYPE.GEM_SINGLE_ROW || t == ITEM_TYPE.GEM_SINGLE_BOMB || t == ITEM_TYPE.GEM_ZAPPED_WATER ||
            t == ITEM_TYPE.GEM_ZAPPED_LIFE || t == ITEM_TYPE.GEM_ZAPPED_EARTH || t == ITEM_TYPE.GEM_ZAPPED_WIND ||
            t == ITEM_TYPE.GEM_ZAPPED_WARMTH || t == ITEM_TYPE.GEM_ZAPPED_SOLAR || t == ITEM_TYPE.GEM_STONE || 
            t == ITEM_TYPE.OBSTACLE_BOULDER || t == ITEM_TYPE.OBSTACLE_FREEZE || t == ITEM_TYPE.GEM_ABILITY1 ||
            t == ITEM_TYPE.GEM_ABILITY2 || t == ITEM_TYPE.GEM_ABILITY3 )
            return false;

        return true;
    }

    /// <summary>
    /// Only OBSTACLE_CAGE is immovable; every other value, stone and other obstacles included,
    /// returns true.
    /// </summary>
    static public bool Movable(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.OBSTACLE_CAGE)
            return false;

        return true;
    }

    /// <summary>
    /// The single column, row and bomb are not swappable but are clickable through IsClickable,
    /// while GEM_SINGLE_CROSS and the abilities are both swappable and clickable.
    /// </summary>
    static public bool Swappable(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_WILD_WEED || t == ITEM_TYPE.GEM_STONE || 
            t == ITEM_TYPE.OBSTACLE_BOULDER || t == ITEM_TYPE.OBSTACLE_FREEZE || t == ITEM_TYPE.OBSTACLE_CAGE ||
            t == ITEM_TYPE.GEM_SINGLE_BOMB || t == ITEM_TYPE.GEM_SINGLE_COL || t == ITEM_TYPE.GEM_SINGLE_ROW)
            return false;

        return true;
    }

    /// <summary>
    /// True for the four colourless single powers (column, row, bomb and cross) and the three
    /// abilities.
    /// </summary>
    static public bool IsClickable(ITEM_TYPE t)
    {
        if (t == ITEM_TYPE.GEM_SINGLE_COL || t == ITEM_TYPE.GEM_SINGLE_ROW ||
            t == ITEM_TYPE.GEM_SINGLE_BOMB || t == ITEM_TYPE.GEM_SINGLE_CROSS || IsAbility(t))
            return true;
       
        return false;
    }

    /// <summary>
    /// Only abilities are protected; every other type, obstacles included, reports destroyable.
    /// </summary>
    static public bool Destroyable(ITEM_TYPE t)
    {
        if (IsAbility(t))
            return false;

        return true;
    }

    #region: Type <-> Color
    /// <summary>
    /// Collapses each plain gem, its column, row and bomb forms, and its zapped form onto one
    /// colour; for example, GEM_SOLAR_BOMB and GEM_ZAPPED_SOLAR both give COLOR_SOLAR (4). Unlisted
    /// types fall through to COLOR_NONE, so GetGem(GetColor(t)) yields the plain gem for coloured
    /// types and NONE otherwise.
    /// </summary>
    static public int GetColor(ITEM_TYPE itemType)
    {
        switch (itemType)
        {
            case ITEM_TYPE.GEM_WIND:
            case ITEM_TYPE.GEM_WIND_COL:
            case ITEM_TYPE.GEM_WIND_ROW:
            case ITEM_TYPE.GEM_WIND_BOMB: return COLOR_WIND;
            case ITEM_TYPE.GEM_LIFE:
            case ITEM_TYPE.GEM_LIFE_COL:
            case ITEM_TYPE.GEM_LIFE_ROW:
            case ITEM_TYPE.GEM_LIFE_BOMB: return COLOR_LIFE;
            case ITEM_TYPE.GEM_WARMTH:
            case ITEM_TYPE.GEM_WARMTH_COL:
            case ITEM_TYPE.GEM_WARMTH_ROW:
            case ITEM_TYPE.GEM_WARMTH_BOMB: return COLOR_WARMTH;
            case ITEM_TYPE.GEM_SOLAR:
            case ITEM_TYPE.GEM_SOLAR_COL:
            case ITEM_TYPE.GEM_SOLAR_ROW:
            case ITEM_TYPE.GEM_SOLAR_BOMB: return COLOR_SOLAR;
            case ITEM_TYPE.GEM_WATER:
            case ITEM_TYPE.GEM_WATER_COL:
            case ITEM_TYPE.GEM_WATER_ROW:
            case ITEM_TYPE.GEM_WATER_BOMB: return COLOR_WATER;
            case ITEM_TYPE.GEM_EARTH:
            case ITEM_TYPE.GEM_EARTH_COL:
            case ITEM_TYPE.GEM_EARTH_ROW:
            case ITEM_TYPE.GEM_EARTH_BOMB: return COLOR_EARTH;
            case ITEM_TYPE.GEM_ZAPPED_WIND: return COLOR_WIND;
            case ITEM_TYPE.GEM_ZAPPED_LIFE: return COLOR_LIFE;
            case ITEM_TYPE.GEM_ZAPPED_WARMTH: return COLOR_WARMTH;
            case ITEM_TYPE.GEM_ZAPPED_SOLAR: return COLOR_SOLAR;
            case ITEM_TYPE.GEM_ZAPPED_WATER: return COLOR_WATER;
            case ITEM_TYPE.GEM_ZAPPED_EARTH: return COLOR_EARTH;
        }

        return COLOR_NONE;
    }

    /// <summary>
    /// Inverse of GetColor for plain gems: COLOR_WATER (5) gives GEM_WATER, while COLOR_NONE,
    /// COLOR_MAX or any other int gives NONE.
    /// </summary>
    static public ITEM_TYPE GetGem(int color)
    {
        switch (color)
        {
            case COLOR_WIND: return ITEM_TYPE.GEM_WIND;
            case COLOR_LIFE: return ITEM_TYPE.GEM_LIFE;
            case COLOR_WARMTH: return ITEM_TYPE.GEM_WARMTH;
            case COLOR_SOLAR: return ITEM_TYPE.GEM_SOLAR;
            case COLOR_WATER: return ITEM_TYPE.GEM_WATER;
            case COLOR_EARTH: return ITEM_TYPE.GEM_EARTH;
        }

        return ITEM_TYPE.NONE;
    }

    /// <summary>
    /// Same colour table as GetGem, but it yields column powers; the int overloads of GetRowGem and
    /// GetBombGem follow this pattern and the same NONE fallback.
    /// </summary>
    static public ITEM_TYPE GetColGem(int color)
    {
        switch (color)
        {
            case COLOR_WIND: return ITEM_TYPE.GEM_WIND_COL;
            case COLOR_LIFE: return ITEM_TYPE.GEM_LIFE_COL;
            case COLOR_WARMTH: return ITEM_TYPE.GEM_WARMTH_COL;
            case COLOR_SOLAR: return ITEM_TYPE.GEM_SOLAR_COL;
            case COLOR_WATER: return ITEM_TYPE.GEM_WATER_COL;
            case COLOR_EARTH: return ITEM_TYPE.GEM_EARTH_COL;
        }

        return ITEM_TYPE.NONE;
    }

    static public ITEM_TYPE GetRowGem(int color)
    {
        switch (color)
        {
            case COLOR_WIND: return ITEM_TYPE.GEM_WIND_ROW;
            case COLOR_LIFE: return ITEM_TYPE.GEM_LIFE_ROW;
            case COLOR_WARMTH: return ITEM_TYPE.GEM_WARMTH_ROW;
            case COLOR_SOLAR: return ITEM_TYPE.GEM_SOLAR_ROW;
            case COLOR_WATER: return ITEM_TYPE.GEM_WATER_ROW;
            case COLOR_EARTH: return ITEM_TYPE.GEM_EARTH_ROW;
        }

        return ITEM_TYPE.NONE;
    }

    static public ITEM_TYPE GetBombGem(int color)
    {
        switch (color)
        {
            case COLOR_WIND: return ITEM_TYPE.GEM_WIND_BOMB;
            case COLOR_LIFE: return ITEM_TYPE.GEM_LIFE_BOMB;
            case COLOR_WARMTH: return ITEM_TYPE.GEM_WARMTH_BOMB;
            case COLOR_SOLAR: return ITEM_TYPE.GEM_SOLAR_BOMB;
            case COLOR_WATER: return ITEM_TYPE.GEM_WATER_BOMB;
            case COLOR_EARTH: return ITEM_TYPE.GEM_EARTH_BOMB;
        }

        return ITEM_TYPE.NONE;
    }

    /// <summary>
    /// Accepts only the six plain gems; for example, GetZapGem(GEM_ZAPPED_WIND) and
    /// GetZapGem(GEM_WIND_BOMB) both return NONE.
    /// </summary>
    static public ITEM_TYPE GetZapGem(ITEM_TYPE itemType)
    {
        switch (itemType)
        {
            case ITEM_TYPE.GEM_WIND: return ITEM_TYPE.GEM_ZAPPED_WIND;
            case ITEM_TYPE.GEM_LIFE: return ITEM_TYPE.GEM_ZAPPED_LIFE;
            case ITEM_TYPE.GEM_WARMTH: return ITEM_TYPE.GEM_ZAPPED_WARMTH;
            case ITEM_TYPE.GEM_SOLAR: return ITEM_TYPE.GEM_ZAPPED_SOLAR;
            case ITEM_TYPE.GEM_WATER: return ITEM_TYPE.GEM_ZAPPED_WATER;
            case ITEM_TYPE.GEM_EARTH: return ITEM_TYPE.GEM_ZAPPED_EARTH;
        }

        return ITEM_TYPE.NONE;
    }

    /// <summary>
    /// Needs a plain gem: GetColGem(GEM_WIND_BOMB) or a zapped gem returns NONE, whereas
    /// GetColGem(GetColor(t)) through the int overload accepts any coloured type. The type-based
    /// GetRowGem and GetBombGem share this limit.
    /// </summary>
    static public ITEM_TYPE GetColGem(ITEM_TYPE itemType)
    {
        switch (itemType)
        {
            case ITEM_TYPE.GEM_WIND: return ITEM_TYPE.GEM_WIND_COL;
            case ITEM_TYPE.GEM_LIFE: return ITEM_TYPE.GEM_LIFE_COL;
            case ITEM_TYPE.GEM_WARMTH: return ITEM_TYPE.GEM_WARMTH_COL;
            case ITEM_TYPE.GEM_SOLAR: return ITEM_TYPE.GEM_SOLAR_COL;
            case ITEM_TYPE.GEM_WATER: return ITEM_TYPE.GEM_WATER_COL;
            case ITEM_TYPE.GEM_EARTH: return ITEM_TYPE.GEM_EARTH_COL;
        }

        return ITEM_TYPE.NONE;
    }

    static public ITEM_TYPE GetRowGem(ITEM_TYPE itemType)
    {
        switch (itemType)
        {
            case ITEM_TYPE.GEM_WIND: return ITEM_TYPE.GEM_WIND_ROW;
            case ITEM_TYPE.GEM_LIFE: return ITEM_TYPE.GEM_LIFE_ROW;
            case ITEM_TYPE.GEM_WARMTH: return ITEM_TYPE.GEM_WARMTH_ROW;
            case ITEM_TYPE.GEM_SOLAR: return ITEM_TYPE.GEM_SOLAR_ROW;
            case ITEM_TYPE.GEM_WATER: return ITEM_TYPE.GEM_WATER_ROW;
            case ITEM_TYPE.GEM_EARTH: return ITEM_TYPE.GEM_EARTH_ROW;
        }

        return ITEM_TYPE.NONE;
    }

    static public ITEM_TYPE GetBombGem(ITEM_TYPE itemType)
    {
        switch (itemType)
        {
            case ITEM_TYPE.GEM_WIND: return ITEM_TYPE.GEM_WIND_BOMB;
            case ITEM_TYPE.GEM_LIFE: return ITEM_TYPE.GEM_LIFE_BOMB;
            case ITEM_TYPE.GEM_WARMTH: return ITEM_TYPE.GEM_WARMTH_BOMB;
            case ITEM_TYPE.GEM_SOLAR: return ITEM_TYPE.GEM_SOLAR_BOMB;
            case ITEM_TYPE.GEM_WATER: return ITEM_TYPE.GEM_WATER_BOMB;
            case ITEM_TYPE.GEM_EARTH: return ITEM_TYPE.GEM_EARTH_BOMB;
        }

        return ITEM_TYPE.NONE;
    }
    #endregion
}
