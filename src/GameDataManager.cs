using System;
using System.Numerics;
using UnityEngine;

/// <summary>
/// Keeps the player's data (GameDataDomain) in PlayerPrefs: loaded at start, saved every second
/// of play and on SaveData.
/// </summary>
public class GameDataManager : MonoBehaviour
{
    public static GameDataManager instance;

    const string SAVE_KEY = "GameData";

    public GameDataDomain Domain { get; private set; }

    /// <summary>
    /// Seconds from the last save before this start to the start.
    /// </summary>
    public long OfflineInterval { get; private set; }

    float _saveTimer;
    float _incomeTimer;
    BigInteger _income;

    void Awake()
    {
        instance = this;
        string json = PlayerPrefs.GetString(SAVE_KEY, "");
        Domain = json == "" ? NewDomain() : JsonUtility.FromJson<GameDataDomain>(json);
        OfflineInterval = Domain.lastSaveTime > 0 ? Math.Max(0, Now() - Domain.lastSaveTime) : 0;
    }

    GameDataDomain NewDomain()
    {
        GameDataDomain domain = new GameDataDomain();
        LegendDomain[] legends = GameConfigManager.instance.data.legends;
        domain.legends = new LegendDomain[legends.Length];
        for (int i = 0; i < legends.Length; i++)
        {
            domain.legends[i] = new LegendDomain { type = legends[i].type, totalCount = legends[i].totalCount, earn = legends[i].earn };
        }
        FacilityData[] facilities = GameConfigManager.instance.data.facilities;
        domain.facilities = new FacilityDomain[facilities.Length];
        for (int i = 0; i < facilities.Length; i++)
        {
            domain.facilities[i] = new FacilityDomain { id = facilities[i].id, level = 1 };
        }
        StartTimeLimitedTask(domain.timeLimited, 1);
        return domain;
    }

    /// <summary>
    /// The task's data is changed in place, as popups keep hold of it.
    /// </summary>
    void StartTimeLimitedTask(TimeLimitedDomain task, int id)
    {
        task.id = id;
        task.timeLeft = GameConfigManager.instance.GetTimeLimitedTaskById(id).time;
        task.value = 0;
    }

    void Update()
    {
        Domain.timeLimited.timeLeft = Mathf.Max(0, Domain.timeLimited.timeLeft - Time.deltaTime);
        Domain.doubleEarn.time = Mathf.Max(0, Domain.doubleEarn.time - Time.deltaTime);

        // The income per second is measured over each minute of play.
        _incomeTimer += Time.deltaTime;
        if (_incomeTimer >= 60)
        {
            Domain.currency.Income = _income / 60;
            _income = 0;
            _incomeTimer = 0;
        }

        _saveTimer += Time.deltaTime;
        if (_saveTimer >= 1)
        {
            SaveData();
        }
    }

    public void SaveData()
    {
        _saveTimer = 0;
        Domain.lastSaveTime = Now();
        PlayerPrefs.SetString(SAVE_KEY, JsonUtility.ToJson(Domain));
    }

    /// <summary>
    /// isIncome: money the business earned, which sets the income per second that offline time
    /// pays; isSave: saved at once.
    /// </summary>
    public void AddMoney(BigInteger num, bool isIncome = false, bool isSave = false)
    {
        Domain.currency.Money += num;
        if (isIncome)
        {
            _income += num;
        }
        if (isSave)
        {
            SaveData();
        }
    }

    public void AddDiamond(int num)
    {
        Domain.currency.diamond += num;
        SaveData();
    }

    /// <summary>
    /// The income bonus of the legends got, in percent.
    /// </summary>
    public int GetTotalEarn()
    {
        int total = 0;
        foreach (var legend in Domain.legends)
        {
            if (legend.isGet && legend.type == 1) total += legend.earn;
        }
        return total;
    }

    /// <summary>
    /// The offline hours the legends got add to Config.Offline_Award_MaxTime.
    /// </summary>
    public int GetTotalOfflineTime()
    {
        int total = 0;
        foreach (var legend in Domain.legends)
        {
            if (legend.isGet && legend.type != 1) total += legend.earn;
        }
        return total;
    }

    /// <summary>
    /// The facility's child for its level: the last one whose minLv the level has reached.
    /// </summary>
    public FacilityChild GetFacilityCurrentChildById(int id)
    {
        int level = Array.Find(Domain.facilities, f => f.id == id).level;
        FacilityChild current = null;
        foreach (var child in GameConfigManager.instance.GetFacilityById(id).children)
        {
            if (child.minLv <= level) current = child;
        }
        return current;
    }

    /// <summary>
    /// Ends the current time-limited task and starts the next one.
    /// </summary>
    public void EndTimeLimitedTask()
    {
        StartTimeLimitedTask(Domain.timeLimited, Domain.timeLimited.id + 1);
        SaveData();
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
