/*
 * Integer quest identifiers numbered 100 through 116 in sequence, seventeen in all, covering wins
 * by mode, creature colour and creature type, gacha openings, power-up uses and creature mixing.
 * Keep the numbers unique, because each constant is compiled into the code that reads it.
 */
using UnityEngine;

public class QuestDef
{
    public const int QUEST_WIN_PVP_MATCHES = 100;
    public const int QUEST_WIN_PVE_MATCHES = 101;
    public const int QUEST_OPEN_GACHA = 102;
    public const int QUEST_WIN_RED_CREATURE = 103;
    public const int QUEST_WIN_BLUE_CREATURE = 104;
    public const int QUEST_WIN_YELLOW_CREATURE = 105;
    public const int QUEST_WIN_GREEN_CREATURE = 106;
    public const int QUEST_WIN_ORANGE_CREATURE = 107;
    public const int QUEST_WIN_PURPLE_CREATURE = 108;
    public const int QUEST_USE_SWEEP_POWERUPS = 109;
    public const int QUEST_USE_BOMB_POWERUPS = 110;
    public const int QUEST_USE_RAINBOW_POWERUPS = 111;
    public const int QUEST_MIX_UP_CREATURES = 112;
    public const int QUEST_WIN_SUPPORT_TYPES = 113;
    public const int QUEST_WIN_GUARDIAN_TYPES = 114;
    public const int QUEST_WIN_STRIKER_TYPES = 115;
    public const int QUEST_WIN_TRICKY_TYPES = 116;
}
