/*
 * Tracks progress through five qualifier stages and saves each stage's cleared flag in
 * SecurityPlayerPrefs under PREFS_QUALIFY_PARTS, formatted with the zero-based stage index. Init
 * must run before any other call. It builds the stage list and points Current at the first
 * uncleared stage, or leaves Current null when all five are cleared. Complete, Complete(int) and
 * CompleteAll then change which stages are cleared, write the flags back and recompute Current.
 * Under the conditions each one checks, they also report a funnel event carrying the one-based
 * stage number.
 */
using System.Collections.Generic;
using NPAJson;
using UnityEngine;

/// <summary>
/// Name : QualifyRound
/// </summary>

public class QualifyRound
{
    public const int    NONE                = -1;
    public const int    PART1               = 0;
    public const int    PART2               = 1;
    public const int    PART3               = 2;
    public const int    PART4               = 3;
    public const int    PART5               = 4;
    public const int    PART_MAX            = 5;

    public string       pve                 = null;
    public bool         cleared             = false;
    public int          partIndex           = NONE;
    /// <summary>
    /// Null either before Init or once every stage is cleared; IsAvailable reports exactly this.
    /// </summary>
    public static QualifyRound   Current    = null;

    public static bool IsAvailable
    {
        get
        {
            if (Current == null)
                return false;

            return true;
        }
    }

    private static List<QualifyRound> _qualifiers = new List<QualifyRound>();

    public static void Init()
    {
        for (int i = 0; i < PART_MAX; i++)
        {
            QualifyRound qr = new QualifyRound();
            qr.partIndex = i;
            // Stage ids are one-based, so index 0 gets "pve_qualifier_stage_1".
            qr.pve = string.Format("pve_qualifier_stage_{0}", i + 1);
            // A missing key reads as 0, meaning uncleared; any nonzero stored value counts as
            // cleared.
            qr.cleared = SecurityPlayerPrefs.GetInt(string.Format(UserPrefs.PREFS_QUALIFY_PARTS, i),0) != 0;

            _qualifiers.Add(qr);
        }

        for (int i = 0; i < PART_MAX; i++)
        {
            if (_qualifiers[i].cleared == true)
                continue;

            Current = _qualifiers[i];
            break;
        }
    }

    public static void Complete()
    {
        if (Current != null)
        {
            Current.cleared = true;
            SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_QUALIFY_PARTS, Current.partIndex), 1);
			
            Debug.Log("funnel_step=arena_qr"+Current.PartNo);
            NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object>{{ "funnel_step", "arena_qr"+Current.PartNo }});

            // Cleared before the rescan so that Current stays null when no uncleared stage
            // remains.
            Current = null;

            for (int i = 0; i < PART_MAX; i++)
            {
                if (_qualifiers[i].cleared == true)
                    continue;

                Current = _qualifiers[i];
                break;
            }
        }
    }
	
	/// <summary>
	/// One-based stage number used in funnel steps, e.g. partIndex 2 gives "arena_qr3".
	/// </summary>
	public int PartNo
	{
		get
		{
			return partIndex+1;
		}
	}

    /// <summary>
    /// Sets progress to exactly nRound cleared stages. For example, nRound 2 clears indexes 0 and
    /// 1, uncleared indexes 2 to 4, and makes index 2 Current. nRound 0 resets every stage, and
    /// nRound 5 or more clears all five and leaves Current null.
    /// </summary>
    public static void Complete(int nRound)
    {


        // Reports only when the current stage is the last one nRound covers, e.g. Current index 1
        // with nRound 2.
        if (Current != null && Current.partIndex == nRound - 1)
        {
            Debug.Log("funnel_step=arena_qr"+Current.PartNo);

            NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object> { { "funnel_step", "arena_qr" + Current.PartNo } });

        }
        Current = null;

        for (int i = 0; i <= 4; i++)
        {
            if (i < nRound)
            {
                _qualifiers[i].cleared = true;
                SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_QUALIFY_PARTS, i), 1);
            }
            else
            {
                // The first index at or past nRound becomes Current; later uncleared stages leave
                // it unchanged.
                if (Current == null)
                    Current = _qualifiers[i];

                _qualifiers[i].cleared = false;
                SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_QUALIFY_PARTS, i), 0);
            }
        }
    }

    /// <summary>
    /// Marks all five stages cleared and leaves Current null; the funnel event fires only if the
    /// last stage was the current one.
    /// </summary>
    public static void CompleteAll()
    {
        if (Current != null && Current.partIndex == PART_MAX - 1)
        {
            Debug.Log("funnel_step=arena_qr" + Current.PartNo);

            NPA.NPAccount.Instance.ReportMapCustomEvent("funnel", new Dictionary<string, object> { { "funnel_step", "arena_qr" + Current.PartNo } });
        }

        Current = null;
        for (int i = 0; i <= 4; i++)
        {
            SecurityPlayerPrefs.SetInt(string.Format(UserPrefs.PREFS_QUALIFY_PARTS, i),1);
            _qualifiers[i].cleared = true;
        }
    }
}
