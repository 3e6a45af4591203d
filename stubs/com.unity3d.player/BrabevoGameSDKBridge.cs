// Stand-in for the partner's Java SDK that GameSDK, BrabevoConfig, BrabevoPayProduct, RenEnvelopeConfig
// and RedEnvelopeWithdrawalRecord reach through JNI: pay, WeChat sign-in and share, cash red envelopes,
// cloud save, remote config and analytics, answering through the AndroidListener the C# side sets.
// Channel, remote config, product catalogue and red-envelope settings come from BrabevoSDK.json, which
// ships embedded with it; what the partner's server keeps (saved game, balance, envelopes, orders,
// withdrawals) is kept in Application.persistentDataPath. Billing answers unpaid: only a test's own call
// to MarkPaid marks an order paid, and only a test's call to Review changes a withdrawal's status.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace android.app
{
    /// <summary>
    /// Empty in this stub, unlike Android's Application, which extends ContextWrapper and gives the
    /// app a context and lifecycle callbacks such as onCreate.
    /// </summary>
    public class Application
    {
    }

    public class Activity
    {
        private readonly Application application = new Application();

        /// <summary>
        /// Each stub Activity makes its own Application, so two Activity objects return two
        /// different Applications here. On Android, every activity of an app returns the same
        /// single Application object.
        /// </summary>
        public Application getApplication() => application;
    }
}

namespace com.unity3d.player
{
    public static class UnityPlayer
    {
        /// <summary>
        /// In this stub the field starts as a new, bare Activity when the class is first used, so
        /// it is never null unless something sets it to null. In a Unity Android build, the player
        /// sets this field to the activity that hosts the game.
        /// </summary>
        public static android.app.Activity currentActivity = new android.app.Activity();
    }

    /// <summary>The callbacks the bridge makes; GameSDK's ListenerAdapter answers them by name.</summary>
    public interface AndroidListener
    {
        void onInitStart();
        void onInitFinished();
        void onReloadAd();
        void onLoginSuccess(bool isEnabled, int balance, RedEnvelopeConfig config);
        void onLoginFailure(string errStr);
        void onClaimSuccess(bool hasRe, bool isFirst);
        void onClaimShouldShowOpenRedEnvelopeUI(bool isFirst);
        void onClaimShouldPlayRedEnveloperCollapseAnimation();
        void onClaimMultipleSuccess(bool hasRe, int multiple, bool isFirst, int remaining);
        void onOpenSuccess(int amount, int balance);
        void onOpenFailure(string errStr);
        void onDoubleSuccess(int amount, int balance);
        void onDoubleFailure(string errStr);
        void onWithDrawSuccess(string orderId, string aliPay, int balance);
        void onWithDrawFail(string errStr);
        void onWithdrawRecordsSuccess(List<WithdrawalRecord> records);
        void onGetPayProductsSuccess(List<PayProduct> products);
        void onPaySuccess(int status, string orderId);
        void onPayFailure(string errorStr);
        void onCheckPayOrderSuccess(int status);
        void onCheckPayOrderFailure(string errStr);
        void onLoginWXSuccess(string nickName, int sex, string headUrl);
        void onShareStart();
        void onShareSuccess();
        void onShareFailure(string errStr);
        void onPreLoadImgSuccess(string imgPath);
        void onStorageDataSuccess();
        void onGetGameDataSuccess(string dataStr);
        void onGetGameDataFailure(string failStr);
    }

    public class BrabevoGameSDKBridge
    {
        private static BrabevoGameSDKBridge instance;
        private static Settings settings;
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        /// <summary>The analytics calls that came in, in order.</summary>
        public readonly List<string> events = new List<string>();
        private AndroidListener listener;
        private Dictionary<string, JsonElement> remote;
        private bool loggedIn;
        private bool wxLogined;
        private Stored stored;
        private string storedFrom;

        public static BrabevoGameSDKBridge getInstance() => instance ??= new BrabevoGameSDKBridge();

        private static Settings Settings => settings ??= JsonSerializer.Deserialize<Settings>(
            typeof(BrabevoGameSDKBridge).Assembly.GetManifestResourceStream("BrabevoSDK.json"), Json);

        private static string StoredPath => Path.Combine(Application.persistentDataPath, "BrabevoSDK.json");

        private static string ImagePath => Path.Combine(Application.persistentDataPath, "share.png");

        private Stored Data
        {
            get
            {
                if (stored == null || storedFrom != StoredPath)
                {
                    storedFrom = StoredPath;
                    stored = File.Exists(StoredPath) ? JsonSerializer.Deserialize<Stored>(File.ReadAllText(StoredPath), Json) : new Stored();
                }
                return stored;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StoredPath, JsonSerializer.Serialize(Data, Json));
        }

        internal static T Read<T>(Dictionary<string, JsonElement> values, string name, T def) =>
            values != null && name != null && values.TryGetValue(name, out var value) ? value.Deserialize<T>() : def;

        public void setAndroidListener(AndroidListener listener) => this.listener = listener;

        public void tryInitSDK()
        {
        }

        /// <summary>Reports the start at once; the remote config arrives at the end of the frame.</summary>
        public void initSDK(android.app.Application application)
        {
            listener.onInitStart();
            EngineLoop.AfterUpdate += ConfigLoaded;
        }

        private void ConfigLoaded()
        {
            EngineLoop.AfterUpdate -= ConfigLoaded;
            remote = Settings.remote;
            listener.onInitFinished();
            listener.onReloadAd();
        }

        // Remote config: the default until the config has loaded or where the key is absent.
        public int getInt(string name, int def) => Read(remote, name, def);
        public double getDouble(string name, double def) => Read(remote, name, def);
        public bool getBoolean(string name, bool def) => Read(remote, name, def);
        public string getString(string name, string def) => Read(remote, name, def);
        public bool canShowInterstitial(string key) => getBoolean("enableInterstitial", false) && getBoolean(key, true);
        public string getChannel() => Settings.channel;

        // Analytics
        public void onLevelStart(int level) => Track("onLevelStart", level);
        public void onLevelStart(string name) => Track("onLevelStart", name);
        public void onLevelPassed(int level) => Track("onLevelPassed", level);
        public void onLevelPassed(string name) => Track("onLevelPassed", name);
        public void onLevelFailed(int level) => Track("onLevelFailed", level);
        public void onLevelFailed(string name) => Track("onLevelFailed", name);
        public void onEnterLaunchLoading() => Track("onEnterLaunchLoading");
        public void enterGame() => Track("enterGame");
        public void onUserGuideStep(string step) => Track("onUserGuideStep", step);
        public void onRewardedAdImpression(string placement) => Track("onRewardedAdImpression", placement);
        public void onRewardedAdReward(string placement) => Track("onRewardedAdReward", placement);
        public void onRewardedAdClicked(string placement) => Track("onRewardedAdClicked", placement);
        public void onInterstitialAdImpression(string placement) => Track("onInterstitialAdImpression", placement);
        public void onInterstitialAdClicked(string placement) => Track("onInterstitialAdClicked", placement);
        public void onEvent(string eventId) => Track("onEvent", eventId);
        public void onEvent(string eventId, string json) => Track("onEvent", eventId, json);
        public void onFirstBonusSceneShown() => Track("onFirstBonusSceneShown");

        private void Track(string name, params object[] args)
        {
            string line = (name + " " + string.Join(" ", args)).TrimEnd();
            events.Add(line);
            Debug.Log("[sdk] " + line);
        }

        // Pay
        public void getProducts() => listener.onGetPayProductsSuccess(Settings.products);

        public void nativePay(int productId)
        {
            if (!Settings.products.Exists(p => p.productId == productId))
            {
                listener.onPayFailure("unknown product " + productId);
                return;
            }
            string orderId = Guid.NewGuid().ToString("N");
            Data.orders[orderId] = false;
            Save();
            listener.onPaySuccess(0, orderId);
        }

        public void checkOrder(string orderId)
        {
            if (orderId == null || !Data.orders.TryGetValue(orderId, out bool paid))
                listener.onCheckPayOrderFailure("unknown order " + orderId);
            else
                listener.onCheckPayOrderSuccess(paid ? 1 : 0);
        }

        /// <summary>Marks an order paid. For tests only: nothing in the SDK or the game calls it.</summary>
        public void MarkPaid(string orderId)
        {
            Data.orders[orderId] = true;
            Save();
        }

        // WeChat
        public void loginWX()
        {
            wxLogined = true;
            listener.onLoginWXSuccess(getUserNickName(), getUserSex(), getUserHeadUrl());
        }

        public bool isWxLogined() => wxLogined;
        public string getUserNickName() => wxLogined ? "Test User" : null;
        public int getUserSex() => wxLogined ? 1 : 0;
        public string getUserHeadUrl() => wxLogined ? "" : null;

        public void preLoadShareImg()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(ImagePath, Convert.FromBase64String(BlankPng));
            listener.onPreLoadImgSuccess(ImagePath);
        }

        public string getImgPath() => File.Exists(ImagePath) ? ImagePath : null;

        public void shareToWX(int type, string imgPath)
        {
            listener.onShareStart();
            if (File.Exists(imgPath ?? ImagePath))
                listener.onShareSuccess();
            else
                listener.onShareFailure("no image to share");
        }

        // Cloud save
        public void storageData(string jsonStr)
        {
            Data.gameData = jsonStr;
            Save();
            listener.onStorageDataSuccess();
        }

        public void getGameData()
        {
            if (Data.gameData == null)
                listener.onGetGameDataFailure("no game data stored");
            else
                listener.onGetGameDataSuccess(Data.gameData);
        }

        // Red envelopes
        public void login(android.app.Activity context)
        {
            if (context == null)
            {
                listener.onLoginFailure("login before initSDK: no context");
                return;
            }
            loggedIn = true;
            listener.onLoginSuccess(isEnabled(), Data.balance, new RedEnvelopeConfig(Settings.redEnvelope));
        }

        public bool isEnabled() => loggedIn && Read(Settings.redEnvelope, "enabled", false);
        public object getBalance() => Data.balance;
        public bool hasUnopenedRedEnvelope(int type) => Data.unopened.GetValueOrDefault(type) > 0;

        /// <summary>A level's envelope is of type 0, the type OpenRedEnvelope(0) opens.</summary>
        public void claim(int level, bool isFirstInStage, string desc)
        {
            Claim(0, desc);
            listener.onClaimSuccess(true, isFirstInStage);
            listener.onClaimShouldShowOpenRedEnvelopeUI(isFirstInStage);
            listener.onClaimShouldPlayRedEnveloperCollapseAnimation();
        }

        public void claim(int type, int level, string desc) => listener.onClaimSuccess(true, Claim(type, desc));

        public void claimMutiple(int type, int level, string desc)
        {
            bool isFirst = Claim(type, desc);
            listener.onClaimMultipleSuccess(true, 2, isFirst, Data.unopened[type]);
        }

        /// <summary>Adds an unopened envelope; true when it is the first of its type.</summary>
        private bool Claim(int type, string desc)
        {
            Data.unopened[type] = Data.unopened.GetValueOrDefault(type) + 1;
            bool isFirst = Data.claimed.Add(type);
            Save();
            Debug.Log("[sdk] claim " + type + " " + desc);
            return isFirst;
        }

        public void open(int type)
        {
            if (Open(type, 1, out int amount))
                listener.onOpenSuccess(amount, Data.balance);
            else
                listener.onOpenFailure("no unopened red envelope of type " + type);
        }

        public void multipleOpen(int type)
        {
            if (Open(type, 2, out int amount))
                listener.onDoubleSuccess(amount, Data.balance);
            else
                listener.onDoubleFailure("no unopened red envelope of type " + type);
        }

        private bool Open(int type, int multiple, out int amount)
        {
            amount = multiple * Read(Settings.redEnvelope, "envelopeAmount", 0);
            if (!hasUnopenedRedEnvelope(type)) return false;
            Data.unopened[type]--;
            Data.balance += amount;
            Save();
            return true;
        }

        // Withdrawal
        public void applyForWithdrawal(string name, string phone, string aliAccount, int amount)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(aliAccount))
            {
                listener.onWithDrawFail("name, phone and Alipay account are required");
                return;
            }
            if (amount > Data.balance)
            {
                listener.onWithDrawFail("amount " + amount + " is past the balance " + Data.balance);
                return;
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var record = new WithdrawalRecord { orderId = Guid.NewGuid().ToString("N"), amount = amount, timestamp = now, statusUpdateTimestamp = now, describe = "" };
            Data.records.Add(record);
            Data.balance -= amount;
            Save();
            listener.onWithDrawSuccess(record.orderId, aliAccount, Data.balance);
        }

        public void allWithdrawRecords() => listener.onWithdrawRecordsSuccess(Data.records);

        /// <summary>The partner's review of a withdrawal. For tests only: nothing in the SDK or the game calls it.</summary>
        public void Review(string orderId, WithdrawalRecord.Status status, string describe)
        {
            var record = Data.records.Find(r => r.orderId == orderId);
            record.status = status;
            record.describe = describe;
            record.statusUpdateTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            Save();
        }
    }

    public class Settings
    {
        public string channel;
        public Dictionary<string, JsonElement> remote;
        public List<PayProduct> products;
        public Dictionary<string, JsonElement> redEnvelope;
    }

    public class Stored
    {
        public string gameData;
        public int balance;
        public Dictionary<int, int> unopened = new Dictionary<int, int>();
        public HashSet<int> claimed = new HashSet<int>();
        public Dictionary<string, bool> orders = new Dictionary<string, bool>();
        public List<WithdrawalRecord> records = new List<WithdrawalRecord>();
    }

    public class PayProduct
    {
        public int productId;
        public string name;
        public int amount;
        public string detail;
        public string item;

        public object getProductId() => productId;
        public string getName() => name;
        public object getAmount() => amount;
        public string getDetail() => detail;
        public string getItem() => item;
    }

    public class RedEnvelopeConfig
    {
        private readonly Dictionary<string, JsonElement> values;

        public RedEnvelopeConfig(Dictionary<string, JsonElement> values) => this.values = values;

        public bool getBoolean(string name, bool def) => BrabevoGameSDKBridge.Read(values, name, def);
        public int getInt(string name, int def) => BrabevoGameSDKBridge.Read(values, name, def);
        public double getDouble(string name, double def) => BrabevoGameSDKBridge.Read(values, name, def);
        public string getString(string name, string def) => BrabevoGameSDKBridge.Read(values, name, def);
        public override string ToString() => JsonSerializer.Serialize(values);
    }

    public class WithdrawalRecord
    {
        public enum Status { Accepted, Rejected, Paid }

        public string orderId;
        public int amount;
        public long timestamp;
        public Status status;
        public long statusUpdateTimestamp;
        public string describe;

        public string getOrderId() => orderId;
        public object getAmount() => amount;
        public object getTimestamp() => timestamp;
        public Status getStatus() => status;
        public object getStatusUpdateTimestamp() => statusUpdateTimestamp;
        public string getDescribe() => describe;
    }
}
