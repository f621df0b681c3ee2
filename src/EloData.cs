/*
 * Computes the rating change after a match from a fixed table of win expectations indexed by
 * rating gap. Init fills the table in code. GetMedal then takes the row whose gap is nearest the
 * players' difference and multiplies the gap between the actual outcome and the expected score by
 * 40.
 */
using System.Collections.Generic;
using UnityEngine;


public class EloData
{
    public const float OUTCOME_WIN = 1;
    public const float OUTCOME_DRAW = 0.5f;
    public const float OUTCOME_LOSE = 0;

    static List<EloData> _eloProbList = new List<EloData>();

    private int diff;
    /// <summary>
    /// Expected score of the higher-rated player for this row's gap; in every table row the weaker
    /// value is 1 minus this one.
    /// </summary>
    private float stronger;
    private float weaker;
    
    public EloData(int nDiff, float fStronger, float fWeaker)
    {
        diff = nDiff;
        stronger = fStronger;
        weaker = fWeaker;
    }

    public static int GetMedal(int localRanking, int oppRanking, bool win)
    {
        int diff = Mathf.Abs(localRanking - oppRanking);
        EloData elo = null;
        // Finds the first row whose diff reaches the gap, then keeps whichever of that row and the
        // row before it is closer; a tie goes to the lower row. Example: 1200 vs 1140 gives a gap
        // of 60. Row 100 is the first match, but |100-60| = 40 is not below |60-50| = 10, so row
        // 50 (0.57 / 0.43) is used.
        for (int index = 0; index < _eloProbList.Count; index++) {
            if (_eloProbList[index].diff >= diff) {
                if (index != 0) {
                    if( Mathf.Abs( _eloProbList[index].diff - diff) < Mathf.Abs( diff - _eloProbList[index-1].diff ) ) {
                        elo = _eloProbList[index];
                    } else {
                        elo = _eloProbList[index-1];
                    }
                } else {
                    elo = _eloProbList[index];
                }

                break;
            }
        }

        // Gaps above 400 use the last row. With an empty table, as before Init, this index is -1
        // and the call throws.
        if (elo == null) {
            elo = _eloProbList[_eloProbList.Count-1];
        }

        if (win) {
            int changed = 0;
            // Equal ratings count as the weaker side. At gap 0 this makes no difference because
            // both expectations are 0.5, so a win gives +20 and a loss gives -20.
            if( localRanking > oppRanking ) {
                // Continuing the example with the local player stronger: (1 - 0.57) * 40 = 17.2,
                // which rounds to 17.
                changed = Mathf.RoundToInt( ( OUTCOME_WIN - elo.stronger ) * 40 );
            } else {
                changed = Mathf.RoundToInt( ( OUTCOME_WIN - elo.weaker ) * 40 );

            }
            Debug.Log( "Changed=" + changed );

            return changed;
        } else {

            int changed = 0;
            if( localRanking > oppRanking ) {
                // Negative for every table row: (0 - 0.57) * 40 = -22.8, which rounds to -23.
                changed = Mathf.RoundToInt( ( OUTCOME_LOSE - elo.stronger ) * 40 );
            } else {
                changed = Mathf.RoundToInt( ( OUTCOME_LOSE - elo.weaker ) * 40 );
            }
            Debug.Log( "Changed=" + changed );

            return changed;
        }
    }

    public static void Init()
    {
        LoadInternal();
    }

    static void LoadJson()
    {
    }

    static void LoadInternal()
    {
        // Rows must stay in ascending diff order for the nearest-row search in GetMedal.
        _eloProbList.Add( new EloData( 0, 0.50f, 0.50f ) );      // 0
        _eloProbList.Add( new EloData( 25, 0.53f, 0.47f ) );     // 1
        _eloProbList.Add( new EloData( 50, 0.57f, 0.43f ) );     // 2
        _eloProbList.Add( new EloData( 100, 0.64f, 0.36f ) );    // 3
        _eloProbList.Add( new EloData( 150, 0.70f, 0.30f ) );    // 4
        _eloProbList.Add( new EloData( 200, 0.76f, 0.24f ) );    // 5
        _eloProbList.Add( new EloData( 250, 0.81f, 0.19f ) );    // 6
        _eloProbList.Add( new EloData( 300, 0.85f, 0.15f ) );    // 7
        _eloProbList.Add( new EloData( 350, 0.89f, 0.11f ) );    // 8
        _eloProbList.Add( new EloData( 400, 0.92f, 0.08f ) );   // 9
    }

    void LoadFrom(JSONObject obj)
    {
        diff = (int)obj["diff"].n;
        stronger = obj["stronger"].n;
        weaker = obj["weaker"].n;
    }
}
