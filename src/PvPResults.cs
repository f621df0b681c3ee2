/*
 * Holds PvPResult entries in a list that starts empty.
 */
using System.Collections.Generic;

public class PvPResults
{
    public List<PvPResult> List = new List<PvPResult>();
}
