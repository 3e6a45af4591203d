/*
 * Drives the game's economy through scripted scene runs. A save is rewritten in PlayerPrefs with
 * an old save time and the game is launched again, so the offline popup works out the earnings.
 * Popup buttons are pressed by name through Run. Each test then reads money, diamonds and the
 * time-limited task straight from GameDataManager's domain, and checks the log for the SDK and
 * report lines the payouts write. The time-limited tests step EngineLoop frames to move the task's
 * countdown and the passenger flow that fills it.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameTests;

/// <summary>Economy, ads and the offline-earnings and time-limited popups.</summary>
public class EconomyTests : SceneTest
{
    /// <summary>
    /// An expression-bodied property, so each access reads the manager's current domain rather than
    /// one captured before a relaunch.
    /// </summary>
    static GameDataDomain Data => GameDataManager.instance.Domain;

    /// <summary>A game saved hours ago earning 10 a second, then a new launch.</summary>
    void Away(int hours, Action<GameDataDomain> setup)
    {
        Start();
        Data.currency.Income = 10;
        setup(Data);
        Data.lastSaveTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - hours * 3600;
        PlayerPrefs.SetString("GameData", JsonUtility.ToJson(Data));
        Start();
        EngineLoop.RunFrame(Program.FrameTime);
    }

    /// <summary>
    /// Money and diamond awards both show their amount in the child named Text under AwardGO.
    /// </summary>
    static Text AwardText(Popup_TimeLimited popup) => popup.AwardGO.transform.Find("Text").GetComponent<Text>();

    [Fact]
    public void OfflinePopupShowsHalfTheCappedEarningsAndTheAdPaysTriple()
    {
        // A legend got adds an hour to the 2-hour limit.
        Away(4, d => d.legends[1].isGet = true);
        var popup = Find<Popup_Offline>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("54K", popup.offLineMoneyText.text);
        Assert.StartsWith("You were away for <color=red>4h 0m ", popup.desText.text);
        Assert.Equal("Offline earnings limit: 3h 0m 0s", popup.maxOfflineTime.text);
        Assert.True(popup.AdGetButton.Interactable);

        Run("Popup_Offline.WatchAd");
        Assert.Equal(162000, Data.currency.Money);
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(LoadK.Instance.isShowOffline);
        Assert.True(Find<EffectsManager>().moneyBoom.activeSelf);
        Assert.Contains("[sdk] onRewardedAdReward offline", Log);
        Assert.Contains("report/count/adv", Log);
        Assert.Equal(1, AdManager.instance.GetGDTShowCount());
    }

    [Fact]
    public void DiamondsPayTripleOnlyAboveTwentyAndAreReportedAsAConsumption()
    {
        // 3 hours is over the 2-hour cap, so 7200 s × 10 = 72000 and half is 36000; diamonds pay
        // triple, 108000. With exactly 20 diamonds the button stays disabled and pressing it
        // changes nothing.
        Away(3, d => d.currency.diamond = 20);
        var popup = Find<Popup_Offline>();
        Assert.False(popup.DiamondButton.Interactable);
        Run("Popup_Offline.costDiamond");
        Assert.Equal(0, Data.currency.Money);
        Assert.Equal(20, Data.currency.diamond);
        Assert.True(popup.gameObject.activeSelf);

        // One more diamond and a frame to refresh the button; the payout then takes 20 diamonds,
        // leaving 1.
        GameDataManager.instance.AddDiamond(1);
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.True(popup.DiamondButton.Interactable);
        Run("Popup_Offline.costDiamond");
        Assert.Equal(108000, Data.currency.Money);
        Assert.Equal(1, Data.currency.diamond);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Contains("report/count/cost", Log);
    }

    [Fact]
    public void TimeLimitedPopupShowsTheTaskAndEachClaimEndsIt()
    {
        Start();
        var popup = Find<Popup_TimeLimited>();
        var task = Data.timeLimited;
        // After the first frame the 30-minute countdown is already below 30:00; task 1 needs 50
        // and pays 5000 in money.
        Assert.Equal("00:29:59", popup.TimeText.text);
        Assert.Equal("Carry 50 passengers", popup.TaskText.text);
        Assert.Equal("5K", AwardText(popup).text);
        Assert.False(popup.GetAwardBtn.Interactable);
        // Reaching the target and running a frame enables both claim buttons; the claim moves on
        // to task 2, resets the value to 0 and closes the popup.
        task.value = 50;
        EngineLoop.RunFrame(Program.FrameTime);
        Assert.True(popup.GetAwardBtn.Interactable);
        Assert.True(popup.AdAwardBtn.Interactable);
        Run("Popup_TimeLimited.GetAward 1");
        Assert.Equal(5000, Data.currency.Money);
        Assert.Equal(2, task.id);
        Assert.Equal(0, task.value);
        Assert.False(popup.gameObject.activeSelf);

        // Task 3 asks 3 x 120 and pays 3 x 20000, three times over for the ad.
        GameDataManager.instance.EndTimeLimitedTask();
        // The popup is shown again and Init rerun so it reads the task EndTimeLimitedTask moved
        // to; the total becomes 5000 + 180000 = 185000.
        popup.gameObject.SetActive(true);
        task.value = 360;
        Run("Popup_TimeLimited.Init", "Popup_TimeLimited.WatchAd");
        Assert.Equal(185000, Data.currency.Money);
        Assert.Equal(4, task.id);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Contains("[sdk] onEvent TimeLimited_WatchSuccess", Log);

        // Time runs out on task 4 short of its target: the popup closes and the task stays.
        popup.gameObject.SetActive(true);
        Run("Popup_TimeLimited.Init");
        task.timeLeft = 1;
        // The popup stays open at 0.5 s and has closed by 1.1 s, once the last second of the
        // countdown has run out.
        EngineLoop.Run(0.5f, Program.FrameTime);
        Assert.True(popup.gameObject.activeSelf);
        EngineLoop.Run(0.6f, Program.FrameTime);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(4, task.id);
    }

    [Fact]
    public void PassengersLeavingAtTheExitFillTheTaskWhileItsTimeIsLeft()
    {
        Start();
        var popup = Find<Popup_TimeLimited>();
        var task = Data.timeLimited;
        // After 30 s some but not all of the 50 passengers have left, and each "left at Exit" log
        // line adds exactly one to the task value.
        Run("wait 30");
        Assert.InRange(task.value, 1, 49);
        Assert.Equal(task.value, Regex.Matches(Log, "left at Exit").Count);
        Assert.False(popup.GetAwardBtn.Interactable);
        Run("wait 40");
        Assert.True(task.value >= 50);
        Assert.True(popup.GetAwardBtn.Interactable);

        // With no time left, passengers still leave but the value no longer grows.
        task.timeLeft = 0;
        int value = task.value, left = Regex.Matches(Log, "left at Exit").Count;
        Run("wait 5");
        Assert.True(Regex.Matches(Log, "left at Exit").Count > left);
        Assert.Equal(value, task.value);
    }

    [Fact]
    public void AwardTypeOnePaysDiamonds()
    {
        Start();
        var popup = Find<Popup_TimeLimited>();
        // Ending task 1 moves on to task 2, whose award is 20 diamonds; Image2 is shown, Image1
        // hidden, and the claim pays diamonds only.
        GameDataManager.instance.EndTimeLimitedTask();
        Run("Popup_TimeLimited.Init");
        Assert.Equal("20", AwardText(popup).text);
        Assert.True(popup.AwardGO.transform.Find("Image2").gameObject.activeSelf);
        Assert.False(popup.AwardGO.transform.Find("Image1").gameObject.activeSelf);
        Run("Popup_TimeLimited.GetAward 1");
        Assert.Equal(20, Data.currency.diamond);
        Assert.Equal(0, Data.currency.Money);
        Assert.True(Find<EffectsManager>().diamondBoom.activeSelf);
    }

    [Fact]
    public void AnExpiredAdReportsTheFailureAndPaysNothing()
    {
        Start();
        var popup = Find<Popup_TimeLimited>();
        Data.timeLimited.value = 50;
        // Steps of 1 second carry the loaded video past its expire time while isRewardLoaded still
        // reports true, so WatchAd tries the show and fails.
        EngineLoop.Run(AdNetwork.RewardVideoAd.ExpireTime + 1, 1);
        Assert.True(AdManager.instance.isRewardLoaded);
        Run("Popup_TimeLimited.WatchAd");
        Assert.Equal(0, Data.currency.Money);
        Assert.Equal(1, Data.timeLimited.id);
        Assert.True(popup.gameObject.activeSelf);
        // The failure text is logged and the ad report still goes out, but no reward callback
        // runs, so the task stays at id 1 and the popup stays open.
        Assert.Contains("播放失败", Log);
        Assert.Contains("report/count/adv", Log);
        Assert.DoesNotContain("onRewardedAdReward", Log);
    }
}
