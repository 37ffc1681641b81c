/*
 * Holds game-wide progress and settings in static fields and saves them as JSON files under
 * Application.persistentDataPath with JsonUtility. The save file stores only the current level
 * number. The options file stores an OptionsData value, which LoadOptionsData also applies to the
 * audio mixer and the screen. Each level gets its own stats file, built from the static time, gem
 * and death counters. ResetRelativeValues clears those counters, GenerateLevelStatsFile writes
 * them for levelNumber, and CalculateTotals and GetAllStats read every level's file back and add
 * them up.
 */
using UnityEngine;
using System.IO;

public struct OptionsData
{
    public int musicVolume;
    public int sfxVolume;
    public bool fullscreen;
    public int resolutionWidth;
    public int resolutionHeight;
    public int resolutionIndex;

    /// <summary>
    /// The parameter is unused. defaultOptions and currentOptions pass default to get these
    /// starting values, with resolutionIndex left at 0.
    /// </summary>
    public OptionsData(int dummy = default)
    {
        musicVolume = 7;
        sfxVolume = 10;
        fullscreen = true;
        resolutionWidth = 1920;
        resolutionHeight = 1080;
        resolutionIndex = default;
    }

    public OptionsData(int musicVolume_, int sfxVolume_, bool fullscreen_, int resolutionWidth_, int resolutionHeight_, int resollutionIndex_)
    {
        musicVolume = musicVolume_;
        sfxVolume = sfxVolume_;
        fullscreen = fullscreen_;
        resolutionWidth = resolutionWidth_;
        resolutionHeight = resolutionHeight_;
        resolutionIndex = resollutionIndex_;
    }

    /// <summary>
    /// Equality compares both volumes, fullscreen, and resolution width and height. resolutionIndex
    /// is not compared, so two values that differ only in it count as equal.
    /// </summary>
    public static bool operator == (OptionsData lhs, OptionsData rhs)
    {
        if(lhs.musicVolume == rhs.musicVolume && lhs.sfxVolume == rhs.sfxVolume && lhs.fullscreen == rhs.fullscreen
            && lhs.resolutionWidth == rhs.resolutionWidth && lhs.resolutionHeight == rhs.resolutionHeight)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// The exact negation of ==, using the same five fields.
    /// </summary>
    public static bool operator != (OptionsData lhs, OptionsData rhs)
    {
        if (lhs.musicVolume == rhs.musicVolume && lhs.sfxVolume == rhs.sfxVolume && lhs.fullscreen == rhs.fullscreen
            && lhs.resolutionWidth == rhs.resolutionWidth && lhs.resolutionHeight == rhs.resolutionHeight)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public void PrintData()
    {
        Debug.Log("musicV: " + musicVolume + ", sfxV: " + sfxVolume + ", fullS: " + fullscreen + ", resW: " + resolutionWidth + ", resH: " + resolutionHeight);
    }
}

public static class StoredValues
{
    /// <summary>
    /// Starts at 1. LoadData overwrites it from the save file, DeleteSaveData resets it to 1, and
    /// GenerateLevelStatsFile uses it to pick the file name.
    /// </summary>
    public static int levelNumber = 1;
    public static readonly string levelNamePrefix = "Level";
    /// <summary>
    /// The number of level stats files that CalculateTotals and GetAllStats read, named Level1.json
    /// through Level3.json.
    /// </summary>
    public static readonly int totalLevels = 3;

    public static readonly int GameBeatenValue = 99;

    public static int timeHours { get; set; }
    public static int timeMinutes { get; set; } 
    public static int timeSeconds { get; set; } 
    public static int gems { get; set; }
    public static int deaths { get; set; }
    public static int levelGems { get; set; }

    /// <summary>
    /// Clears only the counters that GenerateLevelStatsFile writes. levelNumber and the options are
    /// left untouched.
    /// </summary>
    public static void ResetRelativeValues()
    {
        timeHours = 0;
        timeMinutes = 0;
        timeSeconds = 0;
        gems = 0;
        deaths = 0;
        levelGems = 0;
    }


    /// <summary>
    /// Built once during static initialization from Application.persistentDataPath.
    /// </summary>
    private static string saveDataPath = Application.persistentDataPath + "/SaveData.json";
    private static string optionsDataPath = Application.persistentDataPath + "/OptionsData.json";
    /// <summary>
    /// A directory prefix only. Level files add levelNamePrefix, the level number and .json to it,
    /// giving names such as Level2.json.
    /// </summary>
    private static string levelStatsDataPath = Application.persistentDataPath + "/";
    
    public static readonly OptionsData defaultOptions = new OptionsData(default);

    /// <summary>
    /// Replaced by SaveOptionsData and LoadOptionsData, so it holds the settings most recently
    /// saved or loaded.
    /// </summary>
    public static OptionsData currentOptions = new OptionsData(default);

    /// <summary>
    /// Writes only levelNumber, stored as currentLevel. File.WriteAllText replaces any earlier
    /// content of the file.
    /// </summary>
    public static void SaveData()
    {
        if(!File.Exists(saveDataPath))
        {
            FileStream temp = File.Create(saveDataPath);
            temp.Dispose();
            temp.Close();
        }

        SaveData data = new SaveData();
        data.currentLevel = levelNumber;

        string jsonData = JsonUtility.ToJson(data);

        FileStream stream = File.OpenWrite(saveDataPath);
        stream.Dispose();
        File.WriteAllText(saveDataPath, jsonData);
        stream.Close();
    }

    public static void LoadData()
    {
        // A missing file means a new game. Level 1 is written out first so that the read below
        // finds valid data.
        if(!File.Exists(saveDataPath))
        {
            FileStream temp = File.Create(saveDataPath);
            temp.Dispose();
            temp.Close();

            //No save data, set defaults to start new game
            levelNumber = 1;
            SaveData();
        }

        //Set Level Number
        FileStream stream = File.OpenRead(saveDataPath);
        stream.Dispose();
        string fileText = File.ReadAllText(saveDataPath);
        stream.Close();

        // An empty file leaves levelNumber at whatever value it already had.
        if(fileText == "" || fileText == null)
        {
            return;
        }
        else
        {
            SaveData data = JsonUtility.FromJson<SaveData>(fileText);
            levelNumber = data.currentLevel;
        }
    }

    public static void DeleteSaveData()
    {
        if (File.Exists(saveDataPath))
        {
            File.Delete(saveDataPath);
        }

        levelNumber = 1;
    }

    public static bool SaveDataExists()
    {
        return File.Exists(saveDataPath);
    }

    /// <summary>
    /// Updates currentOptions before writing but does not apply the settings to audio or the
    /// screen. LoadOptionsData is what applies them.
    /// </summary>
    public static void SaveOptionsData(OptionsData optionData)
    {
        if(!File.Exists(optionsDataPath))
        {
            FileStream temp = File.Create(optionsDataPath);
            temp.Dispose();
            temp.Close();
        }

        currentOptions = optionData;

        string jsonData = JsonUtility.ToJson(optionData);

        FileStream stream = File.OpenWrite(optionsDataPath);
        stream.Dispose();
        File.WriteAllText(optionsDataPath, jsonData);
        stream.Close();
    }

    public static void LoadOptionsData()
    {
        if(!File.Exists(optionsDataPath))
        {
            FileStream temp = File.Create(optionsDataPath);
            temp.Dispose();
            temp.Close();

            // On first run the default options are written out, so the read below returns them.
            SaveOptionsData(defaultOptions);
        }

        FileStream stream = File.OpenRead(optionsDataPath);
        stream.Dispose();
        string fileText = File.ReadAllText(optionsDataPath);
        stream.Close();

        OptionsData data;

        if(fileText == "" || fileText == null)
        {
            data = defaultOptions;
        }
        else
        {
            data = JsonUtility.FromJson<OptionsData>(fileText);
        }

        currentOptions = data;

        // Converts a volume from 0 to 10 into mixer decibels as 20·log10(v/10). A value of 10
        // gives 0 dB, and 7 gives about -3.1 dB.
        AudioManager.Instance.mixer.SetFloat("Music", Mathf.Log10((float)currentOptions.musicVolume / 10) * 20);
        AudioManager.Instance.mixer.SetFloat("SFX", Mathf.Log10((float)currentOptions.sfxVolume / 10.0f) * 20);
        AudioManager.Instance.mixer.SetFloat("SFX_Looping", Mathf.Log10((float)currentOptions.sfxVolume / 10.0f) * 20);

        // Log10 of 0 is negative infinity, so a volume of zero is set to -60 instead, overriding
        // the value set above.
        if(currentOptions.musicVolume == 0)
        {
            AudioManager.Instance.mixer.SetFloat("Music", -60);
        }

        if(currentOptions.sfxVolume == 0)
        {
            AudioManager.Instance.mixer.SetFloat("SFX", -60);
            AudioManager.Instance.mixer.SetFloat("SFX_Looping", -60);
        }

        // Applied on every load, including the first run, where the defaults give 1920x1080
        // fullscreen.
        Screen.fullScreen = currentOptions.fullscreen;
        Screen.SetResolution(currentOptions.resolutionWidth, currentOptions.resolutionHeight, currentOptions.fullscreen);
    }

    /// <summary>
    /// File.Create truncates an existing file, so replaying a level overwrites its earlier stats
    /// with the current counters.
    /// </summary>
    public static void GenerateLevelStatsFile()
    {
        string path = levelStatsDataPath + levelNamePrefix + levelNumber + ".json";

        FileStream temp = File.Create(path);
        temp.Dispose();

        temp = File.OpenWrite(path);
        temp.Dispose();

        LevelStatsData data = new LevelStatsData();
        data.hours = timeHours;
        data.minutes = timeMinutes;
        data.seconds = timeSeconds;
        data.gems = gems;
        data.totalLevelGems = levelGems;
        data.deaths = deaths;

        string jsonData = JsonUtility.ToJson(data);

        File.WriteAllText(path, jsonData);

        temp.Close();
    }

    /// <summary>
    /// Reads each level file in turn. File.OpenRead throws if any file is missing, so every level
    /// must have written its stats first.
    /// </summary>
    public static LevelStatsData CalculateTotals()
    {
        LevelStatsData totals = new LevelStatsData();

        for(int i = 0; i < totalLevels; ++i)
        {
            string path = levelStatsDataPath + levelNamePrefix + (i + 1) + ".json";

            FileStream temp = File.OpenRead(path);
            temp.Dispose();

            string fileText = File.ReadAllText(path);

            var data = JsonUtility.FromJson<LevelStatsData>(fileText);

            totals.hours += data.hours;
            totals.minutes += data.minutes;
            totals.seconds += data.seconds;
            totals.gems += data.gems;
            totals.totalLevelGems += data.totalLevelGems;
            totals.deaths += data.deaths;

            temp.Close();
        }

        // Carries overflow after summing. For example, 130 seconds with 59 minutes becomes 10
        // seconds with 61 minutes, and then 1 hour 1 minute.
        while(totals.seconds >= 60)
        {
            totals.seconds -= 60;
            totals.minutes += 1;
        }
        while(totals.minutes >= 60)
        {
            totals.minutes -= 60;
            totals.hours += 1;
        }

        return totals;
    }

    //Note: totals will be stored in index 0 of the array
    public static LevelStatsData[] GetAllStats()
    {
        // Index 0 holds the totals, and index n holds level n.
        LevelStatsData[] data = new LevelStatsData[totalLevels + 1];    //The +1 is for the totals

        LevelStatsData totals = new LevelStatsData();

        for(int i = 0; i < totalLevels; ++i)
        {
            string path = levelStatsDataPath + levelNamePrefix + (i + 1) + ".json";
            FileStream temp = File.OpenRead(path);
            temp.Dispose();

            string fileText = File.ReadAllText(path);

            var levelData = JsonUtility.FromJson<LevelStatsData>(fileText);

            totals.hours += levelData.hours;
            totals.minutes += levelData.minutes;
            totals.seconds += levelData.seconds;
            totals.gems += levelData.gems;
            totals.totalLevelGems += levelData.totalLevelGems;
            totals.deaths += levelData.deaths;

            data[i + 1].hours = levelData.hours;
            data[i + 1].minutes = levelData.minutes;
            data[i + 1].seconds = levelData.seconds;
            data[i + 1].gems = levelData.gems;
            data[i + 1].totalLevelGems = levelData.totalLevelGems;
            data[i + 1].deaths = levelData.deaths;

            temp.Close();
        }

        while (totals.seconds >= 60)
        {
            totals.seconds -= 60;
            totals.minutes += 1;
        }
        while (totals.minutes >= 60)
        {
            totals.minutes -= 60;
            totals.hours += 1;
        }

        // Totals are stored after their seconds and minutes are normalized. The per-level entries
        // keep their raw values as read from each file.
        data[0].hours = totals.hours;
        data[0].minutes = totals.minutes;
        data[0].seconds = totals.seconds;
        data[0].gems = totals.gems;
        data[0].totalLevelGems = totals.totalLevelGems;
        data[0].deaths = totals.deaths;

        return data;
    }
}
