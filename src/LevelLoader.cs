using System.Collections.Generic;

/// <summary>
/// Holds the loaded level's attack layer layout.
/// </summary>
public class LevelLoader : Singleton<LevelLoader>
{
    public List<int> objLayerData;
}
