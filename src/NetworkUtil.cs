/*
 * Sends usage reports as JSON POST requests and fetches online ad parameters over HTTP. One
 * persistent instance owns the coroutines; it is created on demand by Instance or set in Awake.
 * Awake also fills the channel and uid in Config and counts active days in PlayerPrefs. Each
 * public Post method starts one coroutine that builds a payload struct from Config, device info
 * and game data, serializes it with JsonUtility, sends it and logs the result. Two replies write
 * back into Config: the ad report can replace the code id, and the ad config call can replace the
 * rate, show limit, tips and a facility id.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utilities;
using PassengerTransportTycoon;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 上报数据
/// </summary>
public class NetworkUtil : MonoBehaviour
{
    //网络地址
    // TALTERIX_REPORT_URL, when set, points it at another server (e.g. the stand-in on 127.0.0.1).
    private static string NetWorkURL = System.Environment.GetEnvironmentVariable("TALTERIX_REPORT_URL") ?? "https://report.example";

    //消耗类型
    public static int TYPE_GET = 1; //获取
    public static int TYPE_CONSUMPTION = 2; //消耗

    //消耗数量
    public static int OPT_1 = 1;
    public static int OPT_2 = 2;


    //global
    private static NetworkUtil m_instance;

    /// <summary>
    /// Adding the component runs its Awake, which stores the instance and keeps the new object
    /// across scene loads.
    /// </summary>
    public static NetworkUtil Instance
    {
        get
        {
            if (m_instance == null)
            {
                GameObject obj = new GameObject("NetWorkUtil");
                m_instance = obj.AddComponent<NetworkUtil>();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// True while the start report is in flight; set false when that request errors or gets a 200
    /// reply.
    /// </summary>
    [HideInInspector] public bool isStarting;
    /// <summary>
    /// Set only when the start report gets a 200 reply.
    /// </summary>
    [HideInInspector] public bool isStartSuccess;

    /// <summary>
    /// Count of distinct launch days, persisted under the activeDate key.
    /// </summary>
    private int activeDate;

    private void Awake()
    {
        // Assigning here also covers a component placed in a scene, so Instance returns that one
        // instead of creating another.
        m_instance = this;
        DontDestroyOnLoad(gameObject);
        Config.Channel = AdManager.getChannel();
        // The stored uid wins when one exists; only without one does getAppInfoUid store the device id.
        Config.UID = PlayerPrefs.HasKey("appInfo_uid") ? PlayerPrefs.GetString("appInfo_uid") : getAppInfoUid();
        //记录活跃天数
        activeDate = PlayerPrefs.GetInt("activeDate", 0);
        Debug.Log("当前是一年中的第" + System.DateTime.Today.DayOfYear + "天");
        // On the first launch the count starts at 1 and today's day of year is stored as the
        // stamp.
        if (activeDate == 0)
        {
            activeDate++;
            PlayerPrefs.SetInt("activeDate", activeDate);
            PlayerPrefs.SetInt("activeDate_Time", System.DateTime.Today.DayOfYear);
        }
        else
        {
            // Only a launch whose day of year differs from the stamp is counted, so several
            // launches on one day add one in total.
            if (PlayerPrefs.GetInt("activeDate_Time", 0) != System.DateTime.Today.DayOfYear)
            {
                // The stamp moves to the day just counted. Example: stamp 40, launches on days 41,
                // 41, 42 give a count of 1+2=3.
                activeDate++;
                PlayerPrefs.SetInt("activeDate", activeDate);
                PlayerPrefs.SetInt("activeDate_Time", System.DateTime.Today.DayOfYear);
            }
        }
    }

    void Start()
    {
    }
    
    /// <summary>
    /// 上报获取,消耗砖石
    /// </summary>
    /// <param name="type">1:获取砖石 2:砖石消耗</param>
    /// <param name="opt">1:获取1个砖石 2:获取2个砖石(砖石消耗时不要传该值)</param>
    public void PostData(int type, int opt)
    {
        StartCoroutine(postCost(type, opt));
    }

    /// <summary>
    /// 上报启动
    /// </summary>
    public void PostStart()
    {
        StartCoroutine(postStart());
    }

    /// <summary>
    /// 上报游戏数据
    /// </summary>
    /// <param name="isFirstSend">是否应用退出后上报</param>
    public void PostGame(bool isFirstSend)
    {
        StartCoroutine(postGameData(isFirstSend));
    }

    public void PostAdConfig()
    {
        StartCoroutine(getAdConfig());
    }

    /// <summary>
    /// 广告上报
    /// </summary>
    /// <param name="loc">广告位置</param>
    /// <param name="type">广告类型(点击、请求、展示)</param>
    /// <param name="opt">广告类型(源广告 或 精度优化)</param>
    /// <param name="errorCode">播放失败时错误码</param>
    /// <param name="plf">广告平台(csj 穿山甲，gdt 优量汇)</param>
    /// <param name="codeId">广告ID</param>
    public void PostAD(int loc, int type, int opt, int errorCode, int plf, string codeId)
    {
        // In debug, ad reports are dropped before any request is built.
        if(Config.DEBUG) return;
        StartCoroutine(postAdData(loc, type, opt, errorCode, plf, codeId));
    }

    #region Http

    IEnumerator postCost(int type, int opt)
    {
        string url = NetWorkURL + "/report/count/cost";
        CostInfo costInfo = new CostInfo();
        costInfo.pkg = Config.Pkg;
        costInfo.chn = Config.Channel;
        costInfo.ver = Application.version;
        costInfo.uid = Config.UID;
        costInfo.dev = SystemInfo.deviceModel;
        costInfo.os = SystemInfo.operatingSystem;
        costInfo.type = type;
        costInfo.opt = opt;
        costInfo.sceneId = GameConfigNew.CurSceneIndex;
        // JsonUtility writes public fields by name, so these field names become the JSON keys the
        // server receives.
        string postData = JsonUtility.ToJson(costInfo);
        
        
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);

        
        // The using block disposes the request after the reply is handled, on both the error and
        // the success path.
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");


            // Suspends the coroutine until the request completes; it resumes on a later frame.
            yield return www.SendWebRequest();
            // An error is only logged; nothing is retried and no state changes.
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                // A reply without an error but with a code other than 200 is ignored.
                if (www.responseCode == 200)
                {
                    string data = www.downloadHandler.text;

                    Debug.Log("砖石 发送成功:" + data);
                }
            }
        }
    }

    IEnumerator postStart()
    {
        // Raised before sending, so other code can see that a start report is pending.
        isStarting = true;
        string url = NetWorkURL + "/report/count/start";
        AppInfo appInfo = new AppInfo();
        appInfo.pkg = Config.Pkg;
        appInfo.chn = Config.Channel;
        appInfo.ver = Application.version;
        appInfo.uid = Config.UID;
        appInfo.dev = SystemInfo.deviceModel;
        appInfo.os = SystemInfo.operatingSystem;
        appInfo.deviceId = AdManager.GetDeviceID();
        appInfo.imei = AdManager.GetImei();
        appInfo.androidId = AdManager.GetAndroidID();
        appInfo.sceneId = GameConfigNew.CurSceneIndex;
        appInfo.oaid = AdManager.GetOaid();

        string postData = JsonUtility.ToJson(appInfo);

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);

        Debug.Log("uid=" + Config.UID);
        Debug.Log("channel=" + Config.Channel);
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");


            yield return www.SendWebRequest();
            if (www.error != null)
            {
                Debug.Log(www.error);
                AdManager.SendUmengEvent("start_error");
                isStarting = false;
            }
            else
            {
                if (www.responseCode == 200)
                {
                    string data = www.downloadHandler.text;

                    Debug.Log("Start 发送成功:" + data);
                    AdManager.SendUmengEvent("start_success");
                    isStarting = false;
                    isStartSuccess = true;
                }
            }
        }
    }

    IEnumerator postGameData(bool isFirstSend)
    {
        string url = NetWorkURL + "/report/count/data";
        // The payload nests the app fields, a user summary and the game data domain. new
        // GameInfo() starts the nested structs zeroed, so their fields can be set in place on this
        // local.
        GameInfo gameInfo = new GameInfo();
        gameInfo.appInfo.pkg = Config.Pkg;
        gameInfo.appInfo.chn = Config.Channel;
        gameInfo.appInfo.ver = Application.version;
        gameInfo.appInfo.uid = Config.UID;
        gameInfo.appInfo.dev = SystemInfo.deviceModel;
        gameInfo.appInfo.os = SystemInfo.operatingSystem;
        gameInfo.appInfo.sceneId = GameConfigNew.CurSceneIndex;
        gameInfo.appInfo.deviceId = AdManager.GetDeviceID();
        gameInfo.appInfo.imei = AdManager.GetImei();
        gameInfo.appInfo.androidId = AdManager.GetAndroidID();
        gameInfo.appInfo.oaid = AdManager.GetOaid();

        // The launch-day count that Awake kept.
        gameInfo.userInfo.activeDate = activeDate;
        //暂时还没有统计
        gameInfo.userInfo.shareNum = 0;
        gameInfo.userInfo.shareCount = 0;
        gameInfo.userInfo.pass = 0;
        //缺少参数
        gameInfo.userInfo.level = 0;
        gameInfo.userInfo.guide = GameDataManager.instance.Domain.guideStepId;

        gameInfo.dataInfo = GameDataManager.instance.Domain;
        gameInfo.isFirstSend = isFirstSend;
        gameInfo.sceneId = GameConfigNew.CurSceneIndex;
        string postData = JsonUtility.ToJson(gameInfo);

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);

        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");


            yield return www.SendWebRequest();
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                if (www.responseCode == 200)
                {
                    string data = www.downloadHandler.text;

                    Debug.Log("游戏数据 发送成功:" + data);
                }
            }
        }
    }

    IEnumerator postAdData(int loc, int type, int opt, int errorCode, int plf, string codeId)
    {
        string url = NetWorkURL + "/report/count/adv";
        AdInfo info = new AdInfo();
        info.loc = loc;
        info.type = type;
        info.opt = opt;
        info.errorCode = errorCode;
        info.pkg = Config.Pkg;
        info.chn = Config.Channel;
        info.ver = Application.version;
        info.uid = Config.UID;
        info.dev = SystemInfo.deviceModel;
        info.os = SystemInfo.operatingSystem;
        info.plf = plf;
        info.codeId = codeId;
        info.sceneId = GameConfigNew.CurSceneIndex;
        Debug.Log("上报ttad" + codeId);

        string postData = JsonUtility.ToJson(info);
        
        
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);

        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            www.uploadHandler = new UploadHandlerRaw(bytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");


            yield return www.SendWebRequest();
            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                if (www.responseCode == 200)
                {
                    string data = www.downloadHandler.text;
                    // An empty body is skipped; otherwise the reply is parsed as AdParam, and a
                    // non-empty codeId replaces Config.CODEID.
                    if (!string.IsNullOrEmpty(data))
                    {
                        Debug.Log("广告数据 发送成功:" + data);
                        AdParam param = JsonUtility.FromJson<AdParam>(data);
                        if (!string.IsNullOrEmpty(param.data.codeId))
                        {
                            Config.CODEID = param.data.codeId;
                            Debug.Log("codeId:" + Config.CODEID);
                        }
                    }
                }
            }
        }
    }


    IEnumerator getAdConfig()
    {
        // This address builds on NetWorkURL, as the reports' addresses do.
        string url =
            NetWorkURL + "/analyze/online/param?pkg=tycoon&chn=ANDROID&ver=all";

        // Unlike the reports, this is a GET request whose query parameters are fixed in the
        // address.
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                Debug.Log(www.error);
            }
            else
            {
                if (www.responseCode == 200)
                {
                    string data = www.downloadHandler.text;

                    if (!string.IsNullOrEmpty(data))
                    {
                        // Each parameter replaces its Config value only when present and
                        // non-empty, so missing keys leave the earlier settings in place.
                        AdConfig adConfig = JsonUtility.FromJson<AdConfig>(data);
                        if (!string.IsNullOrEmpty(adConfig.param.video))
                        {
                            Config.RATE = adConfig.param.video;
                        }

                        if (!string.IsNullOrEmpty(adConfig.param.nativeAds))
                        {
                            // int.Parse throws on non-numeric text, which ends the coroutine
                            // before the later fields are applied.
                            Config.TOTAL_GDT_SHOW_COUNT = int.Parse(adConfig.param.nativeAds);
                        }

                        if (!string.IsNullOrEmpty(adConfig.param.banner))
                        {
                            Config.TIPS = adConfig.param.banner;
                        }

                        if (!string.IsNullOrEmpty(adConfig.param.scene))
                        {
                            Config.LastFacilityID01 = int.Parse(adConfig.param.scene);
                        }

                        // TIPS is checked after the banner update, so a TIPS value held from
                        // before is still used when banner is empty. Example: "a,b,c" splits into
                        // three parts, and Random.Range(0, 3) picks index 0, 1 or 2, because the
                        // int overload excludes the upper bound.
                        if (!string.IsNullOrEmpty(Config.TIPS))
                        {
                            string[] split = Config.TIPS.Split(',');
                            Config.TIP = split[UnityEngine.Random.Range(0, split.Length)];
                        }

                        Debug.Log("小强看到你了：" + Config.RATE + "total_count = " + Config.TOTAL_GDT_SHOW_COUNT);
                    }
                }
            }
        }
    }

    #endregion Http

    /// <summary>
    /// Reads the device identifier and stores it as the uid, so later launches read the saved
    /// value.
    /// </summary>
    public static string getAppInfoUid()
    {
        string uid = SystemInfo.deviceUniqueIdentifier;
        PlayerPrefs.SetString("appInfo_uid", uid);
        return uid;
    }

    /// <summary>
    /// Shape of the ad report reply; only data.codeId is read from it.
    /// </summary>
    [System.Serializable]
    public struct AdParam
    {
        public int busCode;
        public string busMsg;
        public AdData data;
    }

    /// <summary>
    /// codeId返回结果
    /// </summary>
    [System.Serializable]
    public struct AdData
    {
        public string appId;
        public string codeId;
    }

    /// <summary>
    /// gdt测试包数据
    /// </summary>
    [System.Serializable]
    public struct AdConfig
    {
        public int busCode;
        public string busMsg;
        /// <summary>
        /// getAdConfig reads only the string fields of param; check, time1 and time2 are not used.
        /// </summary>
        public Param param;
    }

    [System.Serializable]
    public struct Param
    {
        public string banner;

        public int check;

        public string nativeAds;

        public int time1;

        public int time2;

        public string video;

        public string scene;
    }

    /// <summary>
    /// 游戏数据
    /// </summary>
    public struct GameInfo
    {
        /// <summary>
        /// App fields, sent the same way as in the start report.
        /// </summary>
        public AppInfo appInfo;

        public UserInfo userInfo;

        public GameDataDomain dataInfo;

        public bool isFirstSend;

        public int sceneId;
    }

    /// <summary>
    /// 启动
    /// </summary>
    [System.Serializable]
    public struct AppInfo
    {
        public string pkg;
        public string chn;
        public string ver;
        public string uid;
        public string dev;
        public string os;
        public string deviceId;
        public string imei;
        public string androidId;

        //以下两个参数为新增
        public int sceneId;
        public string oaid;
    }

    /// <summary>
    /// 砖石
    /// </summary>
    public struct CostInfo
    {
        public string pkg;
        public string chn;
        public string ver;
        public string uid;
        public string dev;
        public string os;
        public int type;
        public int opt;
        public int sceneId;
    }

    /// <summary>
    /// 角色
    /// </summary>
    [System.Serializable]
    public struct UserInfo
    {
        public int activeDate;
        public int shareNum;
        public int shareCount;
        public int pass;
        public int level;
        public int guide;
    }

    /// <summary>
    /// 广告
    /// </summary>
    public struct AdInfo
    {
        //广告位置
        public int loc;

        //1:点击 2:请求 3:展示 4.广告生命周期 5:广告奖励回调
        public int type;

        //当Type为1/2/3时代表以下:
        //1:源广告 2:精细优化
        //当Type为4时代表以下：
        //1:load 2:playFailed 3:playSuccess
        //根据上面的值传入
        public int opt;

        //播放失败的错误码
        public int errorCode;

        public string pkg;
        public string chn;
        public string ver;
        public string uid;
        public string dev;
        public string os;

        //广告平台(csj 穿山甲，gdt 优量汇)
        public int plf;
        public string codeId;
        public int sceneId;
    }
}
