/*
 * Connects a set of public methods, suited to UI buttons, to GameSDK calls for ads, analytics,
 * payment, login, sharing, cloud data and red envelopes, and logs each outcome. Start initialises
 * the SDK once per process through a static handle, so every other method assumes Start has
 * already run. Payment is a chain: GetProducts stores the first product id, Pay buys it and keeps
 * the returned order id, and checkOrder queries that order. Callbacks mostly only log; Login also
 * fills textStr with a balance or failure message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalteRix;


public class MainScript : MonoBehaviour
{

    private Text text;
    /// <summary>
    /// Static, so the null check in Start lets only the first MainScript to start run
    /// initialisation, and later instances reuse the same SDK handle.
    /// </summary>
    private static GameSDK gamesdkInstance;
    private string textStr;

    /// <summary>
    /// Static and 0 until GetProducts succeeds with at least one product; Pay sends whatever value
    /// it holds.
    /// </summary>
    private static int productId;
    /// <summary>
    /// Filled by Pay's callback and read by checkOrder; it stays null until a payment callback
    /// arrives.
    /// </summary>
    private string orderId;
    private static int num = 0;
    void Start()
    {
      
        if (gamesdkInstance == null)
            {
            Debug.Log("unity dev start ");
            gamesdkInstance = GameSDK.getInstance();
            // The SDK is initialised twice in a row: first with false and no callbacks, then with
            // true and two callbacks.
            gamesdkInstance.InitSDK(false,null,null);

            // The first callback logs and then starts a login whose results are only logged.
            gamesdkInstance.InitSDK(true,new Action(() =>{
                Debug.Log("unity: init start");
                   gamesdkInstance.Login(new Action<bool, int, RenEnvelopeConfig>((isEnable, balance, config) =>  {
                     Debug.Log("unity: login success");
                 }), new Action<string>(errorStr => {
                     Debug.Log("unity: login failure");
                 }));
        }), new Action(() =>{
                  Debug.Log("uinty: init finished");
          //  本地测试验证开关代码
           bool enableInterstitial = BrabevoConfig.GetBool("enableInterstitial", false);
           Debug.Log("unity: enableInterstitial: " + enableInterstitial);
        }));
        
        // BrabevoConfig.GetString returns the fallback literal when the key is missing, so the log
        // shows that literal rather than an empty value.
        string rewardId = BrabevoConfig.GetString("rewarded_adu_id", "xxxxxxxx");
              Debug.Log("unity: rewardId " + rewardId);
        // Registers a callback that rereads the rewarded ad id each time the SDK invokes it.
        GameSDK.ReloadAdOnCallback(new Action(() =>{
           string rId = BrabevoConfig.GetString("rewarded_adu_id", "xxxxxxxx");
           Debug.Log("unity: reload ad here " + rId);
        }));
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnEnterLoading() {
        string rewardId = BrabevoConfig.GetString("rewarded_adu_id", "xxxxxxxx");
        Debug.Log("unity: enter loading" + rewardId);
        gamesdkInstance.OnEnterLaunchLoading();
    }

    public void CanShowInterstitial() {
        // Passes null as the argument and only logs the returned flag.
        bool b = gamesdkInstance.CanShowInterstitial(null);
        Debug.Log("brabevoUnity: " + b);
    }
    
    //游戏关卡开始 统计接口对接
    public void OnStartLevel() {
        // The level identifier is fixed at "1" here and in OnPassLevel.
        gamesdkInstance.OnLevelStart("1");
    }

    //游戏关卡通过
    public void OnPassLevel() {
        gamesdkInstance.OnLevelPassed("1");
    }
    // 激励视频播放回调接入
    public void OnRewardadShown() {
         // Reports an impression with a fixed tag and an empty second argument, as
         // OnInterstitialShown does.
         gamesdkInstance.OnRewardedAdImpression("test_unity", "");
    }
    //插屏广告播放
     public void OnInterstitialShown() {
         gamesdkInstance.OnInterstitialAdImpression("test_unity", "");
    }
    // 自定义事件回调接入
    public void OnEvent() {
        // Sends one key-value pair under the event name click_ad.
        IDictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("testKey","testValue");
        string eventName = "click_ad";
        gamesdkInstance.OnEvent(eventName, dic);
    }

    public void GetProducts() {
        gamesdkInstance.GetProductList(new Action<System.Collections.ArrayList>(products => {
        // Only the first product is kept; an empty list logs and leaves any earlier productId
        // unchanged. The cast throws InvalidCastException if the element is not a
        // BrabevoPayProduct.
        if (products.Count>0) {
            productId = ((BrabevoPayProduct)products[0]).GetProductId();
            Debug.Log("unity: productId: " + productId);
        }else{
             Debug.Log("unity: no products");
        }
        }),new Action<string>(errorStr => {
              Debug.Log("unity: getproductlist error: " + errorStr);
        }));
    }

    public void Pay() {
        // orderId is stored before the status is checked, so a pending or failed payment can still
        // be queried with checkOrder.
        gamesdkInstance.nativePay(productId,new Action<int,string>((status,oid)=> {
            orderId = oid;
            // Status 1 is logged as success, 0 as not yet processed and to be queried later, and
            // any other value as failure.
            if (status == 1) {
                Debug.Log("unity: pay success");
            }else if (status == 0) {
                 Debug.Log("unity: 未处理，等下再进行查询");
            }else{
                Debug.Log("unity: pay faliure");
            }
        }),new Action<string>(errorStr => {
            Debug.Log("unity: pay faliure " + errorStr);
        }));
    }

    public void checkOrder() {
        // Uses the same three-way status reading as Pay.
        gamesdkInstance.checkOrder(orderId, new Action<int>(status=>{
            if (status == 1) {
                Debug.Log("unity: pay success");
            }else if (status == 0) {
                 Debug.Log("unity: 订单未处理，等下再进行查询");
            }else{
                Debug.Log("unity: pay faliure");
            }
        }),new Action<string>(errorStr => {
            Debug.Log("unity: check faliure " + errorStr);
        }));
    }

    public void WxLogin() {
         // The nickname, sex and avatar values passed to the success callback are ignored.
         gamesdkInstance.LoginWX(new Action<string,int,string>((nickName,sex,headUrl)=>{
             Debug.Log("unity: wxlogin success");
         }),new Action<string>((failStr)=>{
             Debug.Log("unity: wxlogin fail");
         }));
    }

    public void ShareToWx() {
        // Passes 0 and null along with separate callbacks for share start, success and failure.
        gamesdkInstance.ShareToWX(0,null,new Action(()=>{
            Debug.Log("unity: start share");
        }),new Action(()=>{
            Debug.Log("unity: share success");
        }),new Action<string>((failStr)=>{
            Debug.Log("unity: share fail");
        }));
    }

    public void PreLoadShareImg() {
        gamesdkInstance.PreLoadShareImg(new Action<string>((imgPath)=>{
            Debug.Log("unity: load success");
        }),new Action<string>((failStr)=> {
            Debug.Log("unity: load fail");
        }));
    }

    public string GetImgPath() {
        return gamesdkInstance.GetImgPath();
    }

    public void StorageGameData() {
        // Stores a fixed one-field JSON literal.
        gamesdkInstance.StorageGameData("{\"a\":\"b\"}",new Action(()=>{
            Debug.Log("unity: storage success");
        }),new Action<string>((failStr)=>{
             Debug.Log("unity: storage fail");
        }));
    }

    public void GetGameData() {
        gamesdkInstance.GetGameData(new Action<string>((jsonStr)=>{
             Debug.Log("unity: getStorage success");
        }),new Action<string>((failStr)=>{
                Debug.Log("unity: getStorage fail");
        }));
    }

    public void Login() {
        // On success it logs both the balance passed to the callback and the one from GetBalance,
        // writes textStr, and reads the P1 setting with 0 as its default.
        gamesdkInstance.Login(new Action<bool, int, RenEnvelopeConfig>((isEnabled, balance, config) =>  {
            Debug.Log("unity: onLoginSuccess: " + isEnabled + "balance: " + balance);
            int abalance = gamesdkInstance.GetBalance();
            Debug.Log("abalance: " + abalance);
            textStr = "余额：" + balance;
             int p1 = config.GetInt("P1", 0);
             Debug.Log("unity: getint p1: " + p1);
           
           
        }), new Action<string>(errorStr => {
            textStr = "登录失败";
            Debug.Log("unity: onLoginfail" + errorStr);
        }));
    }

    public void Claim() {
        // Logs HasUnopenedRedEnvelope(0) before requesting the claim.
        Debug.Log("unity: hasunopen: " + gamesdkInstance.HasUnopenedRedEnvelope(0));
          
          // This Claim overload takes four callbacks: success, failure, show UI and show
          // animation.
          gamesdkInstance.Claim(12, true, "测试红包", new Action<bool, bool>((hasRe, isFirst) => {
                    Debug.Log("unity: claim success");
                }), new Action<string>(errorStr => {
                    Debug.Log("unity: claim fail");
                }), new Action<bool>(isFirst => {
                    Debug.Log("unity: claim show ui");
                }), new Action(() => {
                    Debug.Log("unity: claim show animation");
                }));
    }

    public void ClaimByType() {
        // A second Claim overload that starts with an integer type argument and takes only success
        // and failure callbacks.
        gamesdkInstance.Claim(1, 12, "按类型领取红包", new Action<bool, bool>((hasRe, isFirst) =>
        {
            Debug.Log("unity: claim type success");
        }), new Action<string>(errorStr =>
        {
            Debug.Log("unity: claim type fail");
        }));
    }

    public void CaimMultiple() {
        // The success callback receives four values, which are ignored apart from the log.
        gamesdkInstance.ClaimMultiple(1, 12, "领取可以双倍红包", new Action<bool, int, bool, int>((hasRe, multiple, isFirst, remaining) =>
        {
                    Debug.Log("unity: claim mutiple success");
        }), new Action<string>(errorStr =>
        {
                    Debug.Log("unity: claim mutiple fail");
        }));
    }

    public void OpenRe() {
           // Opens envelope 0; amount and balance from the callback are ignored.
           gamesdkInstance.OpenRedEnvelope(0, new Action<int,int>((amount,balance) => {
               Debug.Log("unity: open success");
           }), new Action<string>(errorStr => {
               Debug.Log("unity: open fail" + errorStr);
           }));
    }

    public void MultipleOpen() {
        gamesdkInstance.DoubleRedEnvelope(0, new Action<int,int>((amount,balance) => {
                    Debug.Log("unity: open multiple success");
         }),new Action<string>(errorStr => {
                Debug.Log("unity: open multiple fail");
         }));
    }

    public void withdrawRecords() {
        // Each record is cast to RedEnvelopeWithdrawalRecord, which throws InvalidCastException
        // for any other element type; the logged fields are concatenated with no separators.
        gamesdkInstance.withDrawRecords(new Action<ArrayList>(records=> {
            for (int i = 0; i < records.Count; i++){
                RedEnvelopeWithdrawalRecord r = (RedEnvelopeWithdrawalRecord) records[i];
                Debug.Log("unity: status: " + r.GetStatus()+ r.GetOrderId() + r.GetAmount() + r.GetDescribe() + r.GetStatusUpdateTimestamp() + r.GetTimestamp());
            }
        }),new Action<string>(errorStr => {
             Debug.Log("unity: " + errorStr);
        }));
    }

    void OnGUI()
    {
    }
}
