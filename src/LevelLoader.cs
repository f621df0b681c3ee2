using System.Collections.Generic;

/// <summary>
/// Holds the loaded level's attack layer layout.
/// </summary>
public class LevelLoader : Singleton<LevelLoader>
{
    public List<int> objLayerData;

    /// <summary>
    /// A PvE stage's layout: one slot of HP blocks per BLOCK objective, as many as it counts.
    /// </summary>
    public void Load(PvEData stage)
    {
        objLayerData = new List<int>();
        foreach (PvEObjective objective in stage.objectives)
        {
            if (objective.objective.type == OBJECTIVE_TYPE.BLOCK)
                objLayerData.Add(objective.count);
        }
    }
}
