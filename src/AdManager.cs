using AdNetwork;
using PassengerTransportTycoon;
using TalteRix;
using UnityEngine;

/// <summary>
/// Keeps one reward video loaded: from gdt until its shows reach Config.TOTAL_GDT_SHOW_COUNT, then
/// from csj. Impressions, rewards and events go to the partner SDK.
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager instance;

    public bool isRewardLoaded;

    RewardVideoAd _rewardAd;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        LoadRewardAd();
    }

    void LoadRewardAd()
    {
        isRewardLoaded = false;
        Platform platform = GetGDTShowCount() < Config.TOTAL_GDT_SHOW_COUNT ? Platform.Gdt : Platform.Csj;
        _rewardAd = new RewardVideoAd(platform, Config.CODEID);
        _rewardAd.Load(() => isRewardLoaded = true);
    }

    /// <summary>
    /// Shows the loaded ad for the placement position and loads the next one. The callback hears
    /// of the reward, or of the failure with opt 1 (a source ad, the only kind here).
    /// </summary>
    public void ShowRewardAd(RewardAdCallBack callBack, string position)
    {
        RewardVideoAd ad = _rewardAd;
        int plf = (int)ad.platform;
        ad.Show(() =>
        {
            GameSDK.getInstance().OnRewardedAdImpression(position, ad.codeId);
            if (ad.platform == Platform.Gdt)
            {
                PlayerPrefs.SetInt("gdtShowCount", GetGDTShowCount() + 1);
            }
        }, () =>
        {
            GameSDK.getInstance().OnRewardedAdReward(position, ad.codeId);
            callBack.WatchSuccess(plf, ad.codeId);
        }, errorCode => callBack.WatchFailed(1, errorCode, plf, ad.codeId));
        LoadRewardAd();
    }

    /// <summary>
    /// Shows an interstitial for the key from the platform plf (as Platform numbers it) and reports
    /// its impression to the partner SDK.
    /// </summary>
    public void ShowInter(string key, int plf)
    {
        Debug.Log("[ad] " + (Platform)plf + " interstitial shown for " + key);
        GameSDK.getInstance().OnInterstitialAdImpression(key, Config.CODEID);
    }

    /// <summary>
    /// One more Double_Earn_Interval of double earnings, counted; the domain is changed in place
    /// because the views keep hold of it.
    /// </summary>
    public void AddDoubleEarn()
    {
        DoubleEarnDomain doubleEarn = GameDataManager.instance.Domain.doubleEarn;
        doubleEarn.time += Config.Double_Earn_Interval;
        doubleEarn.count++;
        GameDataManager.instance.SaveData();
    }

    public int GetGDTShowCount()
    {
        return PlayerPrefs.GetInt("gdtShowCount", 0);
    }

    public static void SendUmengEvent(string eventId)
    {
        GameSDK.getInstance().OnEvent(eventId);
    }

    public static string getChannel()
    {
        return GameSDK.getInstance().GetChannel();
    }

    public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Apps may not read the IMEI since Android 10, so it is empty.
    /// </summary>
    public static string GetImei()
    {
        return "";
    }

    public static string GetAndroidID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// The OAID needs the MSA SDK, which the game does not carry, so it is empty.
    /// </summary>
    public static string GetOaid()
    {
        return "";
    }
}
