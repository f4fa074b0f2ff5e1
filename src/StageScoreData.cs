using System;

/// <summary>
/// What the inventory keeps of a played story level, keyed by its build index.
/// </summary>
[Serializable]
public struct StageScoreData
{
    public int levelIndex;
    public int score;
    public bool clueFound;
    public bool finished;
    public bool killedAllEnemies;

    public static StageScoreData GetEmpty(int levelIndex)
    {
        return new StageScoreData { levelIndex = levelIndex };
    }
}
