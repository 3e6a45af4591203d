/*
 * Connects the game to an Android SDK bridge object over JNI: GameSDK forwards analytics, ad,
 * payment, login, red envelope, sharing and save-data calls to the Java singleton, and its nested
 * ListenerAdapter, registered as a Java listener proxy, receives asynchronous results and hands
 * them to C# delegates. Each asynchronous request first stores its callbacks in fields of the one
 * shared adapter and then calls Java, so a second request of the same kind made before the first
 * answers replaces the earlier callbacks. getInstance must create the object and register the
 * adapter before anything else, and InitSDK sets the activity context that Login later passes to
 * Java.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalteRix
{
    public class GameSDK {
        /// <summary>
        /// Created lazily by getInstance and never reset here; every static helper reaches the SDK
        /// through it.
        /// </summary>
        private static GameSDK instance;
        private AndroidJavaObject application;
        /// <summary>
        /// Current Unity activity, set only by InitSDK; InitSDK must run before Login, otherwise
        /// Login passes null to Java.
        /// </summary>
        private AndroidJavaObject context;
        public readonly AndroidJavaObject javaObject;
        /// <summary>
        /// One adapter instance holds every pending callback; it is the object registered with Java
        /// as the listener.
        /// </summary>
        private ListenerAdapter listenerAdapter;

        /// <summary>
        /// The first call builds the Java handle, creates the adapter and registers it with
        /// setAndroidListener; later calls return the same object without touching Java.
        /// </summary>
        public static GameSDK getInstance()
        {
            if (instance == null)
            {
                instance = new GameSDK();
                instance.listenerAdapter = new ListenerAdapter();
                instance.javaObject.Call("setAndroidListener", instance.listenerAdapter);
            }
            return instance;
        }

        /// <summary>
        /// startAction and initAction are stored before any Java call so onInitStart and
        /// onInitFinished can reach them even if Java fires them during tryInitSDK or initSDK.
        /// </summary>
        public void InitSDK(bool unityplayerIsMainActivity, Action startAction, Action initAction)
        {
            listenerAdapter.initStartAction = startAction;
            listenerAdapter.initFinishedAction = initAction;

            // Registers the adapter again; it is the same object getInstance already registered.
            instance.javaObject.Call("setAndroidListener", instance.listenerAdapter);

            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            context = up.GetStatic<AndroidJavaObject>("currentActivity");
            // With true, the Application from the current activity is also passed to initSDK; with
            // false, only tryInitSDK runs.
            if (unityplayerIsMainActivity)
            {
                javaObject.Call("tryInitSDK");
                application = context.Call<AndroidJavaObject>("getApplication");
                javaObject.Call("initSDK", application);
            }
            else
            {
                javaObject.Call("tryInitSDK");
            }
        }

        /// <summary>
        /// Static so the ad-reload callback can be set without holding the instance; onReloadAd
        /// invokes it.
        /// </summary>
        public static void ReloadAdOnCallback(Action callbackAction)
        {
            getInstance().listenerAdapter.loadAdCallbackAction = callbackAction;
        }

        /// <summary>
        /// Returns Java's answer for this key directly, with no caching on the C# side.
        /// </summary>
        public bool CanShowInterstitial(string brabevoInterstitialKey)
        {
            return javaObject.Call<bool>("canShowInterstitial", brabevoInterstitialKey);
        }

        public string GetChannel()
        {
            return javaObject.Call<string>("getChannel");
        }

        public void OnUserGuideStep(string step)
        {
            javaObject.Call("onUserGuideStep", step);
        }

        public void OnLevelStart(int level)
        {
            javaObject.Call("onLevelStart", level);
        }

        /// <summary>
        /// Each overload passes its own argument type, and Unity selects the Java method whose
        /// signature matches that type.
        /// </summary>
        public void OnLevelStart(string name)
        {
            javaObject.Call("onLevelStart", name);
        }

        public void OnLevelPassed(int level)
        {
            javaObject.Call("onLevelPassed", level);
        }

        public void OnLevelPassed(string name)
        {
            javaObject.Call("onLevelPassed", name);
        }

        public void OnLevelFailed(int level)
        {
            javaObject.Call("onLevelFailed", level);
        }

        public void OnLevelFailed(string name)
        {
            javaObject.Call("onLevelFailed", name);
        }

        //游戏启动  登录 Splash
        public void OnEnterLaunchLoading() {
            javaObject.Call("onEnterLaunchLoading");
        }

        //游戏进入主界面
        public void OnEnterGame() {
            // The Java method called here is enterGame, not onEnterGame.
            javaObject.Call("enterGame");
        }

        public void OnRewardedAdImpression(string placement, string adUnitId) {
            javaObject.Call("onRewardedAdImpression", placement);
        }

        public void OnRewardedAdReward(string placement, string adUnitId) {
            javaObject.Call("onRewardedAdReward", placement);
        }

        public void OnInterstitialAdImpression(string placement, string adUnitId) {
            javaObject.Call("onInterstitialAdImpression", placement);
        }

        public void OnRewardedAdClicked(string placement, string adUnitId) {
            javaObject.Call("onRewardedAdClicked", placement);
        }

        public void OnInterstitialAdClicked(string placement, string adUnitId) {
            javaObject.Call("onInterstitialAdClicked", placement);
        }

        public void OnEvent(string eventId) {
            Debug.Log("curEventName=" + eventId);
            // Events without parameters use the one-argument Java onEvent; the dictionary overload
            // below calls the two-argument form.
            javaObject.Call("onEvent", eventId);
        }

        public void OnEvent(string eventId, IDictionary<string, string> parameter) {
            // The dictionary travels as a single JSON object string, e.g. {"level":"3"}; a null or
            // empty dictionary sends "{}".
            javaObject.Call("onEvent", eventId, DicToString(parameter));
        }

        public void OnFirstBonusSceneShown() {
            javaObject.Call("onFirstBonusSceneShown");
        }

        //Native Pay

        public void GetProductList(Action<ArrayList> successAction, Action<string> failAction)
        {
            // Results arrive through onGetPayProductsSuccess as an ArrayList of BrabevoPayProduct,
            // or as an error string.
            listenerAdapter.getProductSuccessAction = successAction;
            listenerAdapter.getProductFailAction = failAction;
            javaObject.Call("getProducts");
        }

        public void nativePay(int productId, Action<int, string> successAction, Action<string> failAction)
        {
            // onPaySuccess passes back an int status and an order id.
            listenerAdapter.nativePaySuccessAction = successAction;
            listenerAdapter.nativePayFailAction = failAction;
            javaObject.Call("nativePay", productId);
        }

        public void checkOrder(string orderId, Action<int> successAction, Action<string> failAction)
        {
            // The order check reports only an int status on success.
            listenerAdapter.checkPayOrderSuccessAction = successAction;
            listenerAdapter.checkPayOrderFailAction = failAction;
            javaObject.Call("checkOrder", orderId);
        }

        //微信
        public bool IsWxLogined()
        {
            return javaObject.Call<bool>("isWxLogined");
        }

        public String GetNickName()
        {
            return javaObject.Call<string>("getUserNickName");
        }

        public int GetSex()
        {
            return javaObject.Call<int>("getUserSex");
        }

        public String GetHeadUrl()
        {
            return javaObject.Call<string>("getUserHeadUrl");
        }

        public void LoginWX(Action<string, int, String> successAction, Action<string> failAction)
        {
            // On success the adapter passes nickname, sex and head image URL, in that order.
            listenerAdapter.loginWXSuccessAction = successAction;
            listenerAdapter.loginWXFailureAction = failAction;
            javaObject.Call("loginWX");
        }

        public void ShareToWX(int type, String imgPath, Action startAction, Action successAction, Action<string> failAction)
        {
            // Sharing uses three callbacks; onShareStart, onShareSuccess and onShareFailure each
            // call one of them.
            listenerAdapter.shareStartAction = startAction;
            listenerAdapter.shareSuccessAction = successAction;
            listenerAdapter.shareFailureAction = failAction;
            javaObject.Call("shareToWX", type, imgPath);
        }

        public void PreLoadShareImg(Action<string> successAction, Action<string> failAction)
        {
            // On success the adapter passes the image path as a string.
            listenerAdapter.preLoadImgSuccessAction = successAction;
            listenerAdapter.preLoadImgFailureAction = failAction;
            javaObject.Call("preLoadShareImg");
        }

        public String GetImgPath()
        {
            return javaObject.Call<string>("getImgPath");
        }

        //存储游戏数据
        public void StorageGameData(String jsonStr, Action successAction, Action<string> failAction)
        {
            // jsonStr is sent unchanged to the Java storageData method.
            listenerAdapter.storageDataSuccessAction = successAction;
            listenerAdapter.storageDataFailAction = failAction;
            javaObject.Call("storageData", jsonStr);
        }

        //游戏数据
        public void GetGameData(Action<string> successAction, Action<string> failAction)
        {
            // Saved data comes back through onGetGameDataSuccess as a single string.
            listenerAdapter.getGameDataSuccessAction = successAction;
            listenerAdapter.getGameDataFailAction = failAction;
            javaObject.Call("getGameData");
        }

        public void Login(Action<bool, int, RenEnvelopeConfig> successAction, Action<string> failAction)
        {
            // context is the activity saved by InitSDK; the success callback gets the enabled
            // flag, the balance and a RenEnvelopeConfig wrapping the Java config.
            listenerAdapter.loginSuccessAction = successAction;
            listenerAdapter.loginFailAction = failAction;
            javaObject.Call("login", context);
        }

        /**
         * 通关领取金币
         * @param level 当前关卡, 传关卡数值
         * @param isFirstInStage 是否是第一次通关
         */
        public void Claim(int level, bool isFirstInStage, string desc, Action<bool, bool> successAction, Action<string> failAction, Action<bool> showUIAction, Action showAnimationAction)
        {
            // This overload also sets the show-UI and animation callbacks. Both Claim overloads
            // share claimSuccessAction, and ClaimMultiple also shares claimFailAction, so
            // overlapping claims replace each other's callbacks.
            listenerAdapter.claimSuccessAction = successAction;
            listenerAdapter.claimFailAction = failAction;
            listenerAdapter.claimShowAnimationAction = showAnimationAction;
            listenerAdapter.claimShowUIAction = showUIAction;
            // Sends level, isFirstInStage and desc as (int, bool, String) to Java claim; the other
            // overload sends (int, int, String).
            javaObject.Call("claim", level, isFirstInStage, desc);
        }

        /**
         * 任务领取金币
         * @param type 任务类型
         * @param level 不同任务类型。服务器会生成对应的任务信息。根据本地任务情况，传Int值，value>=10,如: 走路任务传走路步数, 里程任务传里程数
         */
        public void Claim(int type, int level, string desc, Action<bool, bool> successAction, Action<string> failAction)
        {
            // The show-UI and animation callbacks are left as the level overload last set them.
            listenerAdapter.claimSuccessAction = successAction;
            listenerAdapter.claimFailAction = failAction;
            javaObject.Call("claim", type, level, desc);
        }

        /**
        * * 任务/通关领取金币, 支持红包消费
        * @param type 任务类型
        * @param level 不同任务类型。服务器会生成对应的任务信息。根据本地任务情况，传Int值，value>=10,如: 走路任务传走路步数, 里程任务传里程数
        */
        public void ClaimMultiple(int type, int level, string desc, Action<bool, int, bool, int> successAction, Action<string> failAction)
        {
            listenerAdapter.claimMultipleSuccessAction = successAction;
            listenerAdapter.claimFailAction = failAction;
            // The Java method name is spelled claimMutiple; success reports hasRe, multiple,
            // isFirst and remaining.
            javaObject.Call("claimMutiple", type, level, desc);
        }

        /**
         * 领取红包
         * @param type 红包类型（ 1 服务端红包 2 客户端红包 ）
         */
        public void OpenRedEnvelope(int type, Action<int, int> successAction, Action<string> failAction)
        {
            listenerAdapter.openSuccessAction = successAction;
            listenerAdapter.openFailAction = failAction;
            // onOpenSuccess reports amount and balance.
            javaObject.Call("open", type);
        }

        /**
         * 领取翻倍红包
         * @param type 红包类型（ 1 服务端红包 2 客户端红包 ）
         */
        public void DoubleRedEnvelope(int type, Action<int, int> successAction, Action<string> failAction)
        {
            listenerAdapter.doubleSuccessAction = successAction;
            listenerAdapter.doubleFailAction = failAction;
            // Calls Java multipleOpen; results come back through onDoubleSuccess or
            // onDoubleFailure with amount and balance.
            javaObject.Call("multipleOpen", type);
        }

        public void WithDraw(string name, string phone, string aliAccount, int amount, Action<string, string, int> successAction, Action<string> failAction)
        {
            listenerAdapter.withDrawSuccessAction = successAction;
            listenerAdapter.withDrawFailAction = failAction;
            // Arguments go to Java applyForWithdrawal in this order; success reports order id,
            // account and balance.
            javaObject.Call("applyForWithdrawal", name, phone, aliAccount, amount);
        }

        public void withDrawRecords(Action<ArrayList> successAction, Action<string> failAction)
        {
            listenerAdapter.withDrawRecordSuccessAction = successAction;
            listenerAdapter.withDrawRecordFailAction = failAction;
            // Records come back as an ArrayList of RedEnvelopeWithdrawalRecord built in
            // onWithdrawRecordsSuccess.
            javaObject.Call("allWithdrawRecords");
        }

        /**
         * 判断是否有未领取红包
         * @param type 红包类型（ 1 服务端红包 2 客户端红包 ）
         * @return true 有红包可领取 ，false 没有红包领取
         */
        public bool HasUnopenedRedEnvelope(int type)
        {
            return javaObject.Call<bool>("hasUnopenedRedEnvelope", type);
        }

        /**
        * 红包功能是否开启，判断是否有网络、Token、打开红包配置是否成功
        * @return
        */
        public bool IsEnabled()
        {
            return javaObject.Call<bool>("isEnabled");
        }

        /**
        * 获取当前玩家的红包余额
        * @return 余额
        */
        public int GetBalance()
        {
            // getBalance yields a boxed Java Integer, which is unwrapped here with intValue.
            AndroidJavaObject java_object = javaObject.Call<AndroidJavaObject>("getBalance");
            return java_object.Call<int>("intValue");
        }

        /**
        * 字典转化为json string
        * @param dic
        * @return
        */
        private string DicToString(IDictionary<string, string> dic)
        {
            // Builds the JSON text by concatenation: each pair adds "key":"value" followed by a
            // comma, so two entries give {"a":"1","b":"2"} once the last comma is dropped.
            var str = "{";

            if (dic != null && dic.Count > 0)
            {
                foreach (var pair in dic)
                {
                    // Quotes and backslashes are escaped so the string stays valid JSON; a null
                    // value is sent as "".
                    str += "\"" + Escape(pair.Key) + "\":\"" + Escape(pair.Value) + "\",";
                }

                // Drops the trailing comma after the last pair; it sits inside the check so that
                // an empty map keeps "{}".
                str = str.Remove(str.Length - 1);
            }
            str += "}";
            return str;
        }

        private static string Escape(string s)
        {
            // Backslashes are doubled before quotes are escaped. In the reverse order, the
            // backslash added before each quote would be doubled too, giving \\" and ending the
            // string early. Example: say "hi" becomes say \"hi\".
            return s?.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Private so that getInstance is the only way to create the object.
        /// </summary>
        private GameSDK()
        {
            // GameSDK and BrabevoConfig both reach the bridge through this same static
            // getInstance call.
            AndroidJavaClass sdkClazz = new AndroidJavaClass("com.unity3d.player.BrabevoGameSDKBridge");
            javaObject = sdkClazz.CallStatic<AndroidJavaObject>("getInstance");
        }

        /// <summary>
        /// Proxy for the Java listener interface: Java calls these methods by name, so their names
        /// and parameter types must match it. No handler checks its delegate for null, so each
        /// request method must have stored its callbacks before Java fires the matching event.
        /// </summary>
        private class ListenerAdapter : AndroidJavaProxy
        {
            public Action initFinishedAction;
            public Action initStartAction;
            public Action<bool, int, RenEnvelopeConfig> loginSuccessAction;
            public Action<string> loginFailAction;
            public Action<bool, bool> claimSuccessAction;
            public Action<string> claimFailAction;
            public Action<bool> claimShowUIAction;
            public Action claimShowAnimationAction;
            public Action<bool, int, bool, int> claimMultipleSuccessAction;
            public Action<int, int> openSuccessAction;
            public Action<string> openFailAction;
            public Action<int, int> doubleSuccessAction;
            public Action<string> doubleFailAction;
            public Action<string, string, int> withDrawSuccessAction;
            public Action<string> withDrawFailAction;
            public Action<ArrayList> withDrawRecordSuccessAction;
            public Action<string> withDrawRecordFailAction;

            public Action<ArrayList> getProductSuccessAction;
            public Action<string> getProductFailAction;
            public Action<int, string> nativePaySuccessAction;
            public Action<string> nativePayFailAction;
            public Action<int> checkPayOrderSuccessAction;
            public Action<string> checkPayOrderFailAction;

            public Action<string, int, string> loginWXSuccessAction;
            public Action<string> loginWXFailureAction;

            public Action shareStartAction;
            public Action shareSuccessAction;
            public Action<string> shareFailureAction;

            public Action<string> preLoadImgSuccessAction;
            public Action<string> preLoadImgFailureAction;

            public Action storageDataSuccessAction;
            public Action<string> storageDataFailAction;

            public Action<string> getGameDataSuccessAction;
            public Action<string> getGameDataFailAction;

            public Action loadAdCallbackAction;

            /// <summary>
            /// The string names the Java interface this proxy implements.
            /// </summary>
            public ListenerAdapter() : base("com.unity3d.player.AndroidListener")
            {
            }

            void onInitStart()
            {
                initStartAction();
            }

            void onInitFinished()
            {
                initFinishedAction();
            }

            void onReloadAd()
            {
                // Set only by ReloadAdOnCallback.
                loadAdCallbackAction();
            }
            //login
            void onLoginSuccess(bool isEnabled, int balance, AndroidJavaObject redEnvelopeConfig)
            {
                // The Java config object is wrapped before it is handed to the login callback.
                RenEnvelopeConfig envelopeConfig = new RenEnvelopeConfig(redEnvelopeConfig);
                loginSuccessAction(isEnabled, balance, envelopeConfig);
            }

            void onLoginFailure(string errStr) {
                loginFailAction(errStr);
            }
            //claim
            void onClaimSuccess(bool hasRe, bool isFirst) {
                claimSuccessAction(hasRe, isFirst);
            }

            void onClaimFailure(string errStr)
            {
                claimFailAction(errStr);
            }

            void onClaimShouldShowOpenRedEnvelopeUI(bool isFirst)
            {
                // Only the level-based Claim sets claimShowUIAction and claimShowAnimationAction.
                claimShowUIAction(isFirst);
            }

            void onClaimShouldPlayRedEnveloperCollapseAnimation()
            {
                claimShowAnimationAction();
            }

            void onClaimMultipleSuccess(bool hasRe, int multiple, bool isFirst, int remaining)
            {
                // multiple and remaining are passed straight through; failures go to the same
                // onClaimFailure as Claim.
                claimMultipleSuccessAction(hasRe, multiple, isFirst, remaining);
            }
            //open
            void onOpenSuccess(int amount, int balance)
            {
                openSuccessAction(amount, balance);
            }

            void onOpenFailure(string errStr)
            {
                openFailAction(errStr);
            }
            //double
            public void onDoubleSuccess(int amount, int balance)
            {
                doubleSuccessAction(amount, balance);
            }

            public void onDoubleFailure(string errStr)
            {
                doubleFailAction(errStr);
            }
            //withdrawal

            public void onWithDrawSuccess(string orderId, string aliPay, int balance)
            {
                withDrawSuccessAction(orderId, aliPay, balance);
            }

            public void onWithDrawFail(string errStr)
            {
                withDrawFailAction(errStr);
            }

            void onWithdrawRecordsSuccess(AndroidJavaObject records)
            {
                // Reads the Java list by size and get(j), wrapping each element; an empty list
                // yields an empty ArrayList.
                int size = records.Call<int>("size");
                ArrayList array = new ArrayList();
                for (int j = 0; j < size; j++)
                {
                    RedEnvelopeWithdrawalRecord m_item = new RedEnvelopeWithdrawalRecord(records.Call<AndroidJavaObject>("get", j));
                    array.Add(m_item);
                }
                // Records are delivered in the Java list's order.
                withDrawRecordSuccessAction(array);
            }

            void onWithdrawRecordsFail(string errorStr)
            {
                withDrawRecordFailAction(errorStr);
            }
            //getProducts

            void onGetPayProductsSuccess(AndroidJavaObject products)
            {
                // Each element is wrapped as a BrabevoPayProduct, which keeps the Java reference
                // and reads its fields on demand.
                int size = products.Call<int>("size");
                ArrayList array = new ArrayList();
                for (int j = 0; j < size; j++)
                {
                    BrabevoPayProduct m_item = new BrabevoPayProduct(products.Call<AndroidJavaObject>("get", j));
                    array.Add(m_item);
                }
                // The whole list is built before the single success call.
                getProductSuccessAction(array);
            }

            void onGetPayProductsFail(string errorStr)
            {
                getProductFailAction(errorStr);
            }
            //pay
            void onPaySuccess(int status, String orderId)
            {
                // Payment success carries an int status and the order id string.
                nativePaySuccessAction(status, orderId);
            }

            void onPayFailure(string errorStr)
            {
                nativePayFailAction(errorStr);
            }
            //checkOrder
            void onCheckPayOrderSuccess(int status)
            {
                checkPayOrderSuccessAction(status);
            }

            void onCheckPayOrderFailure(string errStr)
            {
                checkPayOrderFailAction(errStr);
            }
            //微信登录
            void onLoginWXSuccess(String nickName, int sex, String headUrl)
            {
                loginWXSuccessAction(nickName, sex, headUrl);
            }

            void onLoginWXFailure(String errStr)
            {
                loginWXFailureAction(errStr);
            }

            void onShareStart()
            {
                shareStartAction();
            }

            void onShareSuccess()
            {
                shareSuccessAction();
            }

            void onShareFailure(String errStr)
            {
                shareFailureAction(errStr);
            }

            void onPreLoadImgSuccess(String imgPath)
            {
                // The path is passed on as Java sends it; GetImgPath reads a path through a
                // separate Java getter.
                preLoadImgSuccessAction(imgPath);
            }

            void onPreLoadImgFailure(String errStr)
            {
                preLoadImgFailureAction(errStr);
            }

            void onStorageDataSuccess()
            {
                storageDataSuccessAction();
            }

            void onStorageDataFail(String failStr)
            {
                storageDataFailAction(failStr);
            }

            void onGetGameDataSuccess(String dataStr)
            {
                // Stored data is handed back as the raw string Java returns, with no parsing here.
                getGameDataSuccessAction(dataStr);
            }

            void onGetGameDataFailure(String failStr)
            {
                getGameDataFailAction(failStr);
            }

        }
    }
}
