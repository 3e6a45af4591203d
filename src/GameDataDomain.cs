using System;
using System.Numerics;

/// <summary>
/// The player's saved data.
/// </summary>
[Serializable]
public class GameDataDomain
{
    public CurrencyDomain currency = new CurrencyDomain();
    public LegendDomain[] legends = new LegendDomain[0];
    public TimeLimitedDomain timeLimited = new TimeLimitedDomain();
    public DoubleEarnDomain doubleEarn = new DoubleEarnDomain();
    public NewTaskDomain newTask = new NewTaskDomain();
    public FacilityDomain[] facilities = new FacilityDomain[0];
    public int guideStepId;
    //最后保存时间(unix秒)
    public long lastSaveTime;
}

/// <summary>
/// Money values are kept as decimal text, which JSON holds whatever their size.
/// </summary>
[Serializable]
public class CurrencyDomain
{
    public int diamond;
    public string money = "0";
    //每秒收益,按最近一分钟计
    public string income = "0";

    public BigInteger Money
    {
        get { return BigInteger.Parse(money); }
        set { money = value.ToString(); }
    }

    public BigInteger Income
    {
        get { return BigInteger.Parse(income); }
        set { income = value.ToString(); }
    }
}

/// <summary>
/// A milestone filled by watching videos; once got, type 1 adds earn percent to the income and
/// the other types add earn hours to the offline limit.
/// </summary>
[Serializable]
public class LegendDomain
{
    public int type;
    public int totalCount;
    public int watchVideoCount;
    public int earn;
    public bool isGet;
}

[Serializable]
public class TimeLimitedDomain
{
    public int id;
    public float timeLeft;
    public int value;
}

[Serializable]
public class DoubleEarnDomain
{
    //剩余双倍收益时间(秒)
    public float time;
    public int count;
}

[Serializable]
public class NewTaskDomain
{
    public int id;
}

[Serializable]
public class FacilityDomain
{
    public int id;
    public int level;
}
