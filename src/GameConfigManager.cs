using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's configuration: the data file Resources/Config/GameConfig.json, read on first use.
/// </summary>
public class GameConfigManager
{
    private static GameConfigManager _instance;

    public static GameConfigManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameConfigManager();
            }
            return _instance;
        }
    }

    public readonly GameConfigData data;

    Dictionary<int, FacilityData> _facilities = new Dictionary<int, FacilityData>();

    GameConfigManager()
    {
        data = JsonUtility.FromJson<GameConfigData>(Resources.Load<TextAsset>("Config/GameConfig").text);
        foreach (var facility in data.facilities)
        {
            _facilities.Add(facility.id, facility);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an id the config does not have.
    /// </summary>
    public FacilityData GetFacilityById(int id)
    {
        return _facilities[id];
    }

    /// <summary>
    /// Task ids keep rising; the config's tasks repeat in order, so task n uses entry (n-1) % count.
    /// </summary>
    public TimeLimitedTaskData GetTimeLimitedTaskById(int id)
    {
        return data.timeLimitedTasks[(id - 1) % data.timeLimitedTasks.Length];
    }
}

[Serializable]
public class GameConfigData
{
    public FacilityData[] facilities;
    public TimeLimitedTaskData[] timeLimitedTasks;
    //新游戏的传奇里程碑
    public LegendDomain[] legends;
}

[Serializable]
public class FacilityData
{
    public int id;
    public string name;
    //每秒能接待的乘客数
    public float seatPerS;
    public FacilityChild[] children;
}

/// <summary>
/// One upgrade of a facility: reached at level minLv, it adds the fraction add to its income.
/// </summary>
[Serializable]
public class FacilityChild
{
    public int id;
    public int minLv;
    public float add;
}

/// <summary>
/// awardType 0 pays money, 1 diamonds; time is the task's length in seconds.
/// </summary>
[Serializable]
public class TimeLimitedTaskData
{
    public string des;
    public int targetBase;
    public int awardType;
    public long awardBase;
    public float time;
}
