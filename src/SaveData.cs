/*
 * Plain data for saved progress, a serializable generic key/value pair, and one level's time, gems
 * and deaths.
 */
using System.Collections.Generic;
using UnityEngine;

public struct SaveData
{
    public int currentLevel;
}

[System.Serializable]
public struct KeyValuePair<T, U>
{
    public T key;
    public U value;
}

public struct LevelStatsData
{
    public int hours;
    public int minutes;
    public int seconds;
    public int gems;
    public int totalLevelGems;
    public int deaths;
}
