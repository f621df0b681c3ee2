/*
 * A scene singleton that exposes inspector-tuned timing, scoring and test settings, together with
 * static helpers used across the board code. The helpers return resource paths for tile, gem,
 * obstacle and counter prefabs, most with an AI-board twin. They load gem, obstacle and ability
 * sprites. They also convert between the element names used in data, ItemDef color ints,
 * PowerUpItem colors and ITEM_TYPE values. The static IsGreyScale flag changes which base gem
 * sprites ItemSprite hands out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Configure : Singleton<Configure>
{
    public const int MAX_TEAM = 3;

    /// <summary>
    /// Header and Tooltip only shape the Unity inspector. Values set there on the scene object
    /// override the field initializers below.
    /// </summary>
    [Header("[ Time ]")]
    public float swapTime;                      // 강제 스왑등의 지연시간
    public float destroyTime;                   // 블록 Destroy후 effect shrink를 위한 시간
    public float dropTime;           // Drop행동의 지연시간
    public float changingTime;                  // 블록 타입 변경에 소요되는 시간
    public float hintDelay;                     // Hint 시간

    [Header("[ Creature ]")]
    public int[] defaultCreatures;

    [Header("[ Score ] ")]
    public int scoreItem;                       // 한개의 아이템 터뜨렸을 때 점수 
    public int finishedScoreItem;               // 완전히 터진 한개의 아이템 점수 

    [Header("[ Play ]")]
    public bool showHint;
    public float overtimeStart;                 // Over time start 
    public float overtimeEnd;                   // Over time end
    public float comboBunus;
    public float maxTimeBonus;                  // Max Time Bonus
    [Tooltip("Encouraging Popup")]
    public int encouragingPopup;                // Encouraging Popup

    public Material grayMaterial;

    [Header("[ Test ]")]
    [Tooltip("NO SPECIAL GEM option")]
    public bool noSpecialGem;

    [Tooltip("Set NPSN")]
    public string setNPSN;

    [Tooltip("Color Bloom Particle")]
    public bool isBloomColored;
    [Tooltip("AB Tester")]
    public bool isBTest;

    [Header("[ Animation ]")]
    [Tooltip("swap shrink-grow depends on destroyTime")]
    public float swapShrinkScale = 0.5f;            // 스왑시 축소될 스케일 (destroyTime^0.5)
    [Tooltip("swap shrink-grow depends on destroyTime")]
    public float swapGrowScale = 1.2f;              // 스왑시 커민 스케일 (destroyTime^0.5)
    [Tooltip("Make Power Gem swappable")]
    public bool powerGemSwapActive = true;         // 막 생성된 Power Gem은 스왑 불가능으로 만들기 위해 사용
    [Tooltip("Collecting Gem Count for using skills")]
    public int skillGemCount = 20;                 // 어드벤처 스킬을 발동할 수 있는 젬의 개수
    [Tooltip("Timer Gem Count ")]
    public int timerGemCount = 3;

    /// <summary>
    /// Player-board and AI-board prefab paths come in pairs: the AI path adds an AI subfolder and
    /// an ai_ prefix. Renaming a prefab therefore means changing both members of its pair.
    /// </summary>
    public static string NodePrefab()
    {
        return "Prefabs/Tiles/Node";
    }

    public static string ANodePrefab()
    {
        return "Prefabs/Tiles/AI/ai_node";
    }

    public static string TilePrefab()
    {
        return "Prefabs/Tiles/tile";
    }

    public static string PowerGemBomb()
    {
        return "Prefabs/Items/item_bomb";
    }

    public static string PowerGemBombAI()
    {
        return "Prefabs/Items/AI/ai_item_bomb";
    }

    public static string PowerGemCol()
    {
        return "Prefabs/Items/item_col";
    }

    public static string PowerGemColAI()
    {
        return "Prefabs/Items/AI/ai_item_col";
    }

    public static string PowerGemRow()
    {
        return "Prefabs/Items/item_row";
    }

    public static string PowerGemRowAI()
    {
        return "Prefabs/Items/AI/ai_item_row";
    }

    public static string Obstacle()
    {
        return "Prefabs/Items/obstacle";
    }

    public static string ObstacleAI()
    {
        return "Prefabs/Items/AI/ai_obstacle";
    }

    public static string Gem()
    {
        return "Prefabs/Items/item";
    }

    public static string GemAI()
    {
        return "Prefabs/Items/AI/ai_item";
    }

    public static string Counter()
    {
        return "Prefabs/Items/counter";
    }

    public static string CounterAI()
    {
        return "Prefabs/Items/AI/ai_counter";
    }

    /// <summary>
    /// Cage1 is the only path here without an AI counterpart.
    /// </summary>
    public static string Cage1()
    {
        return "Prefabs/Tiles/cage_1";
    }

    /// <summary>
    /// Swaps a gem sprite between its colored and grey versions, choosing by the current sprite's
    /// name. A colored name such as "blue" loads grey_gem_blue, and a name with the _greyscale
    /// suffix such as "blue_greyscale" loads gem_blue. Any other name, including bomb, row, column
    /// and timer sprites, leaves the renderer unchanged. Toggling back relies on the grey asset's
    /// sprite carrying that suffix.
    /// </summary>
    public static void ToggleSprite(SpriteRenderer gemRender)
    {
        if (gemRender.sprite.name.Equals("rainbow"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_rainbow").sprite;
        else if (gemRender.sprite.name.Equals("blue"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_blue").sprite;
        else if (gemRender.sprite.name.Equals("green"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_green").sprite;
        else if (gemRender.sprite.name.Equals("orange"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_orange").sprite;
        else if (gemRender.sprite.name.Equals("purple"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_purple").sprite;
        else if (gemRender.sprite.name.Equals("red"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_red").sprite;
        else if (gemRender.sprite.name.Equals("yellow"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_yellow").sprite;

        else if (gemRender.sprite.name.Equals("rainbow_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_rainbow").sprite;
        else if (gemRender.sprite.name.Equals("blue_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_blue").sprite;
        else if (gemRender.sprite.name.Equals("green_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_green").sprite;
        else if (gemRender.sprite.name.Equals("orange_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_orange").sprite;
        else if (gemRender.sprite.name.Equals("purple_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_purple").sprite;
        else if (gemRender.sprite.name.Equals("red_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_red").sprite;
        else if (gemRender.sprite.name.Equals("yellow_greyscale"))
            gemRender.sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_yellow").sprite;

    }

    /// <summary>
    /// Global switch read by ItemSprite. When it is set, the rainbow gem and the six element gems,
    /// with their row, column and bomb variants, get grey sprites. Single special gems and timer
    /// gems keep their colored art.
    /// </summary>
    public static bool IsGreyScale = false;
    /// <summary>
    /// RGB 0.7 at alpha 0.5: a light grey at half opacity.
    /// </summary>
    public static Color DisabledColor = new Color(0.7f, 0.7f, 0.7f, 0.5f);
    /// <summary>
    /// Maps an item type to its board sprite by loading a SpriteRenderer prefab and returning its
    /// sprite. Each element shares one sprite across its plain, COL, ROW and BOMB variants: water
    /// blue, life green, earth orange, wind purple, warmth red, solar yellow. Types not listed,
    /// such as obstacles, return null, and so does a null load result.
    /// </summary>
    public static Sprite ItemSprite(ITEM_TYPE type)
    {
        SpriteRenderer sprite = null;
        switch (type)
        {
            case ITEM_TYPE.GEM_RAINBOW:
                // Rainbow is the only special gem with a grey variant.
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_rainbow");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_rainbow");
                break;
            case ITEM_TYPE.GEM_SINGLE_BOMB:
                // Single bomb, column and row gems have one sprite each, shared by all colors and
                // unaffected by IsGreyScale.
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_bomb");
                break;
            case ITEM_TYPE.GEM_SINGLE_COL:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_column");
                break;
            case ITEM_TYPE.GEM_SINGLE_ROW:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_row");
                break;
            case ITEM_TYPE.GEM_WATER:
            case ITEM_TYPE.GEM_WATER_COL:
            case ITEM_TYPE.GEM_WATER_ROW:
            case ITEM_TYPE.GEM_WATER_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_blue");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_blue");
                break;
            case ITEM_TYPE.GEM_LIFE:
            case ITEM_TYPE.GEM_LIFE_COL:
            case ITEM_TYPE.GEM_LIFE_ROW:
            case ITEM_TYPE.GEM_LIFE_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_green");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_green");
                break;
            case ITEM_TYPE.GEM_EARTH:
            case ITEM_TYPE.GEM_EARTH_COL:
            case ITEM_TYPE.GEM_EARTH_ROW:
            case ITEM_TYPE.GEM_EARTH_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_orange");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_orange");
                break;
            case ITEM_TYPE.GEM_WIND:
            case ITEM_TYPE.GEM_WIND_COL:
            case ITEM_TYPE.GEM_WIND_ROW:
            case ITEM_TYPE.GEM_WIND_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_purple");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_purple");
                break;
            case ITEM_TYPE.GEM_WARMTH:
            case ITEM_TYPE.GEM_WARMTH_COL:
            case ITEM_TYPE.GEM_WARMTH_ROW:
            case ITEM_TYPE.GEM_WARMTH_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_red");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_red");
                break;
            case ITEM_TYPE.GEM_SOLAR:
            case ITEM_TYPE.GEM_SOLAR_COL:
            case ITEM_TYPE.GEM_SOLAR_ROW:
            case ITEM_TYPE.GEM_SOLAR_BOMB:
                if (IsGreyScale)
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/grey_gem_yellow");
                else
                    sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_yellow");
                break;
            // Zapped gems get timer art here, while ZappedSprite returns the plain colored sprite
            // for the same types.
            case ITEM_TYPE.GEM_ZAPPED_WATER:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_blue");
                break;
            case ITEM_TYPE.GEM_ZAPPED_LIFE:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_green");
                break;
            case ITEM_TYPE.GEM_ZAPPED_EARTH:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_orange");
                break;
            case ITEM_TYPE.GEM_ZAPPED_WIND:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_purple");
                break;
            case ITEM_TYPE.GEM_ZAPPED_WARMTH:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_red");
                break;
            case ITEM_TYPE.GEM_ZAPPED_SOLAR:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_timer_yellow");
                break;

        }
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    /// <summary>
    /// The power-gem and blob helpers return null when the load gives null, so callers must handle
    /// a missing sprite.
    /// </summary>
    public static Sprite PowerGemBombSprite()
    {
        SpriteRenderer sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/powergem_bomb");
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    public static Sprite PowerGemSweepSprite()
    {
        SpriteRenderer sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/powergem_sweep");
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    public static Sprite BlobSprite()
    {
        SpriteRenderer sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/blob");
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    /// <summary>
    /// Each obstacle type loads its own sprite from the Obstacles folder, and grey-scale mode does
    /// not apply. Every other type, including gems, returns null.
    /// </summary>
    public static Sprite ObstacleSprite(ITEM_TYPE itemType)
    {
        SpriteRenderer sprite = null;
        switch (itemType)
        {
            case ITEM_TYPE.OBSTACLE_CLOUD:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/cloud");
                break;
            case ITEM_TYPE.OBSTACLE_FIRE:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/fire");
                break;
            case ITEM_TYPE.OBSTACLE_FREEZE:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/freeze");
                break;
            case ITEM_TYPE.OBSTACLE_GUARD:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/guard");
                break;
            case ITEM_TYPE.OBSTACLE_BOULDER:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/boulder");
                break;
            case ITEM_TYPE.OBSTACLE_STORM:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/storm");
                break;
            case ITEM_TYPE.OBSTACLE_CAGE:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/cage");
                break;
            case ITEM_TYPE.OBSTACLE_VOID:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/Obstacles/void");
                break;
        }
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    /// <summary>
    /// Unlike the other sprite helpers, these two call Resources.Load directly and load an Image
    /// component. They take the path from the PowerUpData icon fields.
    /// </summary>
    public static Sprite AbilitySprite(PowerUpData pData)
    {
        Image newImage = Resources.Load<Image>(pData.iconSymbol);
        if (newImage != null)
            return newImage.sprite;
        return null;
    }

    public static Sprite AbilityBgSprite(PowerUpData pData)
    {
        Image newImage = Resources.Load<Image>(pData.iconBg);
        if (newImage != null)
            return newImage.sprite;
        return null;
    }

    /// <summary>
    /// Returns the plain colored gem for a timer gem type, using the same color per element as
    /// ItemSprite and ignoring IsGreyScale. Any other type returns null.
    /// </summary>
    public static Sprite ZappedSprite(ITEM_TYPE type)
    {
        SpriteRenderer sprite = null;
        switch (type)
        {
            case ITEM_TYPE.GEM_ZAPPED_WATER:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_blue");
                break;
            case ITEM_TYPE.GEM_ZAPPED_LIFE:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_green");
                break;
            case ITEM_TYPE.GEM_ZAPPED_EARTH:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_orange");
                break;
            case ITEM_TYPE.GEM_ZAPPED_WIND:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_purple");
                break;
            case ITEM_TYPE.GEM_ZAPPED_WARMTH:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_red");
                break;
            case ITEM_TYPE.GEM_ZAPPED_SOLAR:
                sprite = CachedResources.Load<SpriteRenderer>("Prefabs/Sprites/gem_yellow");
                break;
        }
        if (sprite != null)
            return sprite.sprite;
        return null;
    }

    public static string Enemy(int enemyId)
    {
        // The 000 format pads the id to at least three digits: 7 gives "Chars/char_007", 42 gives
        // "Chars/char_042", and 1234 stays "Chars/char_1234".
        return string.Format("Chars/char_{0:000}", enemyId);
    }

    /// <summary>
    /// Converts an element name from data into its PowerUpItem display color. The match is exact
    /// and case-sensitive, so "Wind" or null gives white.
    /// </summary>
    public static Color DataToChargeColor(string type)
    {
        switch (type)
        {
            case "wind":
                return PowerUpItem.COLOR_WIND;
            case "life":
                return PowerUpItem.COLOR_LIFE;
            case "warmth":
                return PowerUpItem.COLOR_WARMTH;
            case "solar":
                return PowerUpItem.COLOR_SOLAR;
            case "water":
                return PowerUpItem.COLOR_WATER;
            case "earth":
                return PowerUpItem.COLOR_EARTH;
        }
        return Color.white;
    }

    /// <summary>
    /// Maps the same element names to ItemDef color ints, with COLOR_NONE for anything else.
    /// ItemColorToData reverses this mapping, so the two must stay in step when elements change.
    /// </summary>
    public static int DataToChargeItemColor(string type)
    {
        switch (type)
        {
            case "wind":
                return ItemDef.COLOR_WIND;
            case "life":
                return ItemDef.COLOR_LIFE;
            case "warmth":
                return ItemDef.COLOR_WARMTH;
            case "solar":
                return ItemDef.COLOR_SOLAR;
            case "water":
                return ItemDef.COLOR_WATER;
            case "earth":
                return ItemDef.COLOR_EARTH;
        }
        return ItemDef.COLOR_NONE;
    }

    /// <summary>
    /// Takes an ItemDef color and returns the matching PowerUpItem color, the same result
    /// DataToChargeColor gives for that element's name. Unknown colors give white.
    /// </summary>
    public static Color ItemToTimerColor(int itemColor)
    {
        switch (itemColor)
        {
            case ItemDef.COLOR_WIND:
                return PowerUpItem.COLOR_WIND;
            case ItemDef.COLOR_LIFE:
                return PowerUpItem.COLOR_LIFE;
            case ItemDef.COLOR_WARMTH:
                return PowerUpItem.COLOR_WARMTH;
            case ItemDef.COLOR_SOLAR:
                return PowerUpItem.COLOR_SOLAR;
            case ItemDef.COLOR_WATER:
                return PowerUpItem.COLOR_WATER;
            case ItemDef.COLOR_EARTH:
                return PowerUpItem.COLOR_EARTH;
        }
        return Color.white;
    }

    /// <summary>
    /// Unmatched colors give an empty string, which DataToChargeItemColor turns back into
    /// COLOR_NONE.
    /// </summary>
    public static string ItemColorToData(int itemColor)
    {
        switch (itemColor)
        {
            case ItemDef.COLOR_WIND:
                return "wind";
            case ItemDef.COLOR_LIFE:
                return "life";
            case ItemDef.COLOR_WARMTH:
                return "warmth";
            case ItemDef.COLOR_SOLAR:
                return "solar";
            case ItemDef.COLOR_WATER:
                return "water";
            case ItemDef.COLOR_EARTH:
                return "earth";
        }
        return string.Empty;
    }

    /// <summary>
    /// Routes through ItemSprite with the plain element type, so the result follows IsGreyScale.
    /// Unknown names give null.
    /// </summary>
    public static Sprite DataToSprite(string type)
    {
        switch (type)
        {
            case "wind":
                return ItemSprite(ITEM_TYPE.GEM_WIND);
            case "life":
                return ItemSprite(ITEM_TYPE.GEM_LIFE);
            case "warmth":
                return ItemSprite(ITEM_TYPE.GEM_WARMTH);
            case "solar":
                return ItemSprite(ITEM_TYPE.GEM_SOLAR);
            case "water":
                return ItemSprite(ITEM_TYPE.GEM_WATER);
            case "earth":
                return ItemSprite(ITEM_TYPE.GEM_EARTH);
        }
        return null;
    }

    /// <summary>
    /// Takes color words, not element names: "purple" gives GEM_WIND, "blue" gives GEM_WATER, and
    /// so on, matching the color each element uses in ItemSprite. Element names such as "wind", and
    /// null, return ITEM_TYPE.NONE.
    /// </summary>
    public static ITEM_TYPE DataToItemType(string data)
    {
        switch (data)
        {
            case "purple":
                return ITEM_TYPE.GEM_WIND;
            case "green":
                return ITEM_TYPE.GEM_LIFE;
            case "red":
                return ITEM_TYPE.GEM_WARMTH;
            case "yellow":
                return ITEM_TYPE.GEM_SOLAR;
            case "blue":
                return ITEM_TYPE.GEM_WATER;
            case "orange":
                return ITEM_TYPE.GEM_EARTH;
        }

        return ITEM_TYPE.NONE;
    }

    void OnApplicationQuit()
    {
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
    }

    public void OnResetPrefs()
    {
        // Deletes every PlayerPrefs key and value at once.
        PlayerPrefs.DeleteAll();
    }

    public void OnSetNPSN(string npSN)
    {
        // Stores the given string under a fixed key through SecurityPlayerPrefs.
        SecurityPlayerPrefs.SetString("SPROUTS_NPSN", npSN);
    }
}
