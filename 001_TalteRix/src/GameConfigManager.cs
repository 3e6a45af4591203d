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
}

[Serializable]
public class GameConfigData
{
    public FacilityData[] facilities;
}

[Serializable]
public class FacilityData
{
    public int id;
    public string name;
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
