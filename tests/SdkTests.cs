/*
 * Runs MainScript's SDK actions in a scene against GameSDK and its bridge, then checks the log
 * lines and SDK state they produce. The areas covered are init and login, remote config,
 * analytics, payment orders, social login and share, cloud save, and red-envelope claims, opens
 * and withdrawals. The constructor clears the static singletons that would otherwise carry over
 * between tests, and NewProcess can be called mid-test to mimic a restart while keeping what the
 * bridge stored. AssertLogged needs its lines in order but lets other output fall between them.
 * The bridge's MarkPaid and Review methods play the server's part for orders and withdrawals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.unity3d.player;
using TalteRix;
using UnityEngine;
using Xunit;

public class SdkTests : SceneTest
{
    /// <summary>
    /// These are getters rather than cached fields, so each use sees the instance that exists after
    /// NewProcess cleared the static.
    /// </summary>
    private static GameSDK Sdk => GameSDK.getInstance();
    private static BrabevoGameSDKBridge Bridge => BrabevoGameSDKBridge.getInstance();

    public SdkTests() => NewProcess();

    /// <summary>MainScript's, GameSDK's, BrabevoConfig's and the bridge's statics outlive a scene: drop them, as a new run does.</summary>
    private static void NewProcess()
    {
        // Reflection is needed because these fields are private statics; nulling an instance makes
        // the next getInstance build a fresh one.
        Set(typeof(GameSDK), "instance", null);
        Set(typeof(MainScript), "gamesdkInstance", null);
        Set(typeof(MainScript), "productId", 0);
        Set(typeof(BrabevoGameSDKBridge), "instance", null);
        // BrabevoConfig gets a new instance rather than null, built through its non-public
        // constructor because the true argument allows it.
        Set(typeof(BrabevoConfig), "instance", Activator.CreateInstance(typeof(BrabevoConfig), true));
    }

    /// <summary>
    /// GetField returns null for a field that is not found, and this then fails with a
    /// NullReferenceException instead of an assertion message.
    /// </summary>
    private static void Set(Type type, string field, object value) =>
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

    private void AssertLogged(params string[] lines)
    {
        // Each search starts past the previous match. For example, with Log "a b a" and lines "a",
        // "a", the second search starts at 1 and finds index 4.
        int at = 0;
        foreach (var line in lines)
        {
            // Ordinal comparison, so the non-ASCII order messages match code unit by code unit.
            int found = Log.IndexOf(line, at, StringComparison.Ordinal);
            Assert.True(found >= 0, "not logged in order: " + line + "\n" + Log);
            at = found + line.Length;
        }
    }

    [Fact]
    public void StartInitsLogsInAndReloadsTheAdOnceTheConfigHasLoaded()
    {
        Start();
        // The order shows the ad reload is logged after the enableInterstitial line, not before
        // it.
        AssertLogged("unity: init start", "unity: login success", "unity: rewardId xxxxxxxx", "uinty: init finished",
            "unity: enableInterstitial: True", "unity: reload ad here standin_rewarded_unit");
    }

    [Fact]
    public void RemoteConfigAnswersItsSettingsAndTheDefaultForAbsentKeys()
    {
        Start();
        Run("MainScript.CanShowInterstitial");
        AssertLogged("brabevoUnity: True");
        // The same key reads as 30 whether taken as int or as double.
        Assert.Equal(30, BrabevoConfig.GetInt("interstitial_interval", 0));
        Assert.Equal(30.0, BrabevoConfig.GetDouble("interstitial_interval", 0));
        Assert.Equal("fallback", BrabevoConfig.GetString("absent", "fallback"));
        Assert.True(BrabevoConfig.GetBool("absent", true));
        Assert.Equal("standin", Sdk.GetChannel());
    }

    [Fact]
    public void AnalyticsEventsReachTheSdkWithWhatCameIn()
    {
        Start();
        Run("MainScript.OnEnterLoading", "MainScript.OnStartLevel", "MainScript.OnPassLevel",
            "MainScript.OnRewardadShown", "MainScript.OnInterstitialShown", "MainScript.OnEvent");
        // These direct calls check serialisation: a dictionary becomes a JSON object with its keys
        // in the order given, and a null dictionary becomes {}.
        Sdk.OnEvent("level_end", new Dictionary<string, string> { { "level", "3" }, { "mode", "hard" } });
        Sdk.OnEvent("empty", null);
        AssertLogged("unity: enter loadingstandin_rewarded_unit", "[sdk] onEnterLaunchLoading", "[sdk] onLevelStart 1",
            "[sdk] onLevelPassed 1", "[sdk] onRewardedAdImpression test_unity", "[sdk] onInterstitialAdImpression test_unity",
            "[sdk] onEvent click_ad {\"testKey\":\"testValue\"}", "[sdk] onEvent level_end {\"level\":\"3\",\"mode\":\"hard\"}",
            "[sdk] onEvent empty {}");
    }

    [Fact]
    public void PayLeavesTheOrderUnpaidUntilItIsMarkedPaid()
    {
        Start();
        // GetProducts logs product 101, and the two following lines are the replies for an order
        // not yet processed.
        Run("MainScript.GetProducts", "MainScript.Pay", "MainScript.checkOrder");
        AssertLogged("unity: productId: 101", "unity: 未处理，等下再进行查询", "unity: 订单未处理，等下再进行查询");
        // Picks the first live MainScript in the scene; Unity's bool conversion skips objects that
        // have none.
        var main = EngineLoop.Objects.Select(o => o.GetComponent<MainScript>()).First(m => m);
        // orderId is private, so reflection reads the id that Pay stored, and the bridge marks
        // that order paid.
        Bridge.MarkPaid((string)typeof(MainScript).GetField("orderId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main));
        Run("MainScript.checkOrder");
        // Each AssertLogged call searches from the start of the log, so the first line can match
        // an earlier unpaid message; pay success only has to come after it.
        AssertLogged("unity: 订单未处理，等下再进行查询", "unity: pay success");
    }

    [Fact]
    public void PayFailsForAnUnknownProductAndCheckForANullOrUnknownOrder()
    {
        Start();
        // checkOrder runs before any Pay, so there is no order id yet, and Pay uses productId 0 as
        // reset by NewProcess.
        Run("MainScript.checkOrder", "MainScript.Pay");
        string error = null;
        // The error callback fires instead of the status one, and its message carries the unknown
        // id.
        Sdk.checkOrder("no-such-order", status => error = "status " + status, e => error = e);
        AssertLogged("unity: check faliure unknown order ", "unity: pay faliure unknown product 0");
        Assert.Equal("unknown order no-such-order", error);
    }

    [Fact]
    public void WeChatLoginAndShareOnceTheImageIsLoaded()
    {
        Start();
        // Sharing before the image is preloaded fails; the login in between sets the nickname.
        Run("MainScript.ShareToWx", "MainScript.WxLogin");
        Assert.True(Sdk.IsWxLogined());
        Assert.Equal("Test User", Sdk.GetNickName());
        Run("MainScript.PreLoadShareImg", "MainScript.ShareToWx");
        // GetImgPath names a real file once PreLoadShareImg has run.
        Assert.True(File.Exists(Sdk.GetImgPath()));
        AssertLogged("unity: start share", "unity: share fail", "unity: wxlogin success", "unity: load success",
            "unity: start share", "unity: share success");
    }

    [Fact]
    public void CloudSaveFailsBeforeASaveAndKeepsTheTextAcrossRuns()
    {
        Start();
        // GetGameData fails before any save; the text that StorageGameData stores then outlives
        // NewProcess, which resets only the statics.
        Run("MainScript.GetGameData", "MainScript.StorageGameData");
        AssertLogged("unity: getStorage fail", "unity: storage success");
        NewProcess();
        Start();
        string data = null;
        // Both callbacks write data, so a failure shows as "failed" rather than null.
        Sdk.GetGameData(text => data = text, error => data = "failed");
        Assert.Equal("{\"a\":\"b\"}", data);
    }

    [Fact]
    public void RedEnvelopeLoginGivesBalanceAndConfig()
    {
        Start();
        Run("MainScript.Login");
        AssertLogged("unity: onLoginSuccess: Truebalance: 0", "abalance: 0", "unity: getint p1: 10");
        RenEnvelopeConfig config = null;
        // A direct Login hands back the config whose currency is read next.
        Sdk.Login((enabled, balance, c) => config = c, error => { });
        Assert.Equal("CNY", config.GetString("currency", ""));
        Assert.True(Sdk.IsEnabled());
    }

    [Fact]
    public void RedEnvelopeLoginBeforeInitFails()
    {
        string error = null;
        // Start never ran, so initSDK has not given the bridge a context.
        Sdk.Login((enabled, balance, c) => error = "logged in", e => error = e);
        Assert.Equal("login before initSDK: no context", error);
    }

    [Fact]
    public void ClaimsAddEnvelopesThatOpenIntoTheBalance()
    {
        Start();
        Run("MainScript.Claim");
        // Claim adds an envelope of type 0, and OpenRe then opens it for 30.
        Assert.True(Sdk.HasUnopenedRedEnvelope(0));
        Run("MainScript.OpenRe");
        Assert.Equal(30, Sdk.GetBalance());
        // Traced: the balance is 30 after the first open, and this batch brings it to 90, leaving
        // no type 0 envelope but an unopened one of type 1.
        Run("MainScript.Claim", "MainScript.MultipleOpen", "MainScript.ClaimByType", "MainScript.CaimMultiple");
        Assert.Equal(90, Sdk.GetBalance());
        Assert.False(Sdk.HasUnopenedRedEnvelope(0));
        Assert.True(Sdk.HasUnopenedRedEnvelope(1));
        AssertLogged("unity: claim success", "unity: claim show ui", "unity: claim show animation", "unity: open success",
            "unity: open multiple success", "unity: claim type success", "unity: claim mutiple success");
    }

    [Fact]
    public void OpeningWithNoneUnopenedFails()
    {
        Start();
        Run("MainScript.OpenRe", "MainScript.MultipleOpen");
        // The failure reason follows "fail" directly, with no space.
        AssertLogged("unity: open failno unopened red envelope of type 0", "unity: open multiple fail");
        Assert.Equal(0, Sdk.GetBalance());
    }

    /// <summary>
    /// Each request calls back before WithDraw returns, so results holds one entry per request, in
    /// order. A success gives orderId, account and remaining balance joined by spaces; a failure
    /// gives the error text.
    /// </summary>
    private List<string> WithDraw(params (string name, int amount)[] requests)
    {
        var results = new List<string>();
        foreach (var (name, amount) in requests)
            Sdk.WithDraw(name, "13800000000", "ali@example.com", amount,
                (orderId, ali, balance) => results.Add(orderId + " " + ali + " " + balance), error => results.Add(error));
        return results;
    }

    [Fact]
    public void WithdrawalsTakeTheBalanceAndTheirRecordsMapTheStatus()
    {
        Start();
        Run("MainScript.Claim", "MainScript.OpenRe", "MainScript.Claim", "MainScript.MultipleOpen");
        // Three withdrawals of 20 from 90 leave 30, which the third result shows.
        var results = WithDraw(("Li Lei", 20), ("Li Lei", 20), ("Li Lei", 20));
        Assert.EndsWith(" ali@example.com 30", results[2]);
        var ids = results.Select(r => r.Split(' ')[0]).ToList();
        // An unreviewed record stays Accepted; the reason text here is given only for the
        // rejection.
        Bridge.Review(ids[1], WithdrawalRecord.Status.Rejected, "wrong account");
        Bridge.Review(ids[2], WithdrawalRecord.Status.Paid, "");
        Run("MainScript.withdrawRecords");
        // Status, id, amount and reason are logged back to back with no separator.
        AssertLogged("unity: status: Accepted" + ids[0] + "20", "unity: status: Rejected" + ids[1] + "20wrong account",
            "unity: status: Paid" + ids[2] + "20");
    }

    [Fact]
    public void WithdrawalPastTheBalanceOrWithAnEmptyFieldFails()
    {
        Start();
        Run("MainScript.Claim", "MainScript.OpenRe");
        // 31 is one past the balance of 30; the second request fails on the empty name alone,
        // since 10 is within the balance.
        var results = WithDraw(("Li Lei", 31), ("", 10));
        Assert.Equal(new[] { "amount 31 is past the balance 30", "name, phone and Alipay account are required" }, results);
        // Neither failure deducts anything from the balance.
        Assert.Equal(30, Sdk.GetBalance());
    }
}
