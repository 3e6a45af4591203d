/*
 * Checks the legend milestones, the boost offer popup and the double-earnings ad view in a running
 * scene, reading state from GameDataManager's domain. Ad placements are read from a report server.
 * The constructor starts that server on the port named by TALTERIX_REPORT_URL with empty ad
 * settings, so every adv report is recorded while Config keeps its values; Dispose closes the
 * server before the scene. AdLocs turns the recorded adv reports into their loc numbers in order,
 * which is how each test checks which placements its ads reported.
 */
using System;
using System.IO;
using System.Linq;
using Doozy.Engine.UI;
using Doozy.Engine.Progress;
using UnityEngine;
using Xunit;
using static GameTests;

/// <summary>Legend milestones, boost offer and double earnings.</summary>
public class VipTests : SceneTest
{
    private readonly ReportServer server;

    static GameDataDomain Data => GameDataManager.instance.Domain;

    public VipTests()
    {
        Directory.CreateDirectory(DataDir);
        string settings = Path.Combine(DataDir, "online-param.json");
        // An empty object carries no ad settings, so the replies leave Config as it is.
        File.WriteAllText(settings, "{}");
        // ReportTests' module initializer sets this variable when the assembly loads, so the port
        // is known before any test constructor runs.
        server = new ReportServer(new Uri(Environment.GetEnvironmentVariable("TALTERIX_REPORT_URL")).Port, settings);
    }

    public override void Dispose()
    {
        server.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// Gives each adv body's loc as an int, in the order the reports arrived.
    /// </summary>
    int[] AdLocs() => server.Reports.Where(r => r.Key == "adv").Select(r => (int)r.Value["loc"]).ToArray();

    static bool[] Markers(AdView view) => view.watchAdNodes.Select(n => n.activeSelf).ToArray();

    static Progressor MainMenuBar => UIView.GetViews("Transport", "MainMenu")[0].GetComponent<MainMenuView>().progressor;

    [Fact]
    public void LegendAdFillsAMilestoneWhichIsGotReportedAndCountedInTheTotals()
    {
        Start();
        var popup = Find<Popup_Legend>();
        Assert.Equal("Watch 20 videos", popup.labelList[2].text);
        Assert.Equal("Income +10%", popup.incomeList[0].text);
        Assert.Equal("Offline time +2 hours", popup.incomeList[2].text);

        // Two short of the 20 needed: one ad shows 19/20 and a second one completes the milestone.
        Data.legends[2].watchVideoCount = 18;
        Run("Popup_Legend.OnAdClick 2");
        Assert.Equal("19/20", popup.itemList[2].transform.Find("Text").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(popup.videoButtonList[2].gameObject.activeSelf);
        Assert.DoesNotContain("UnlockVip", Log);
        Run("Popup_Legend.OnAdClick 2");
        Assert.Equal(1f, popup.itemList[2].Progress);
        Assert.False(popup.videoButtonList[2].gameObject.activeSelf);
        Assert.True(popup.enoughButtonList[2].gameObject.activeSelf);
        Assert.Contains("[event] UnlockVip", Log);
        Assert.Contains("\"watchVideoCount\":20,\"earn\":2,\"isGet\":true", PlayerPrefs.GetString("GameData", ""));
        // Both legend ads report placement 303.
        Assert.Equal(new[] { 303, 303 }, AdLocs());
        Assert.Contains("[sdk] onRewardedAdReward legend", Log);

        // The totals catch up within a second.
        Assert.Equal("Offline earnings for up to 2 hours", popup.totalOfflineTxt.text);
        Run("wait 1");
        Assert.Equal("Offline earnings for up to 2+2 hours", popup.totalOfflineTxt.text);
    }

    [Fact]
    public void BoostOfferIsClaimedByAdOrAnExactDiamondBalanceAndClosingDeclinesIt()
    {
        Start();
        var popup = Find<Popup_Vip>();
        // Init takes a VipType name and an amount, and 5000 is shown as 5K.
        Run("Popup_Vip.Init Bus 5000");
        Assert.Equal(("Extra Bus", "5K", "bus"), (popup.TitleText.text, popup.NumText.text, popup.IconImg.sprite.name));
        Run("Popup_Vip.OnWatchAd");
        Assert.Equal(5000, Data.currency.Money);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(Find<EffectsManager>().moneyBoom.activeSelf);

        popup.gameObject.SetActive(true);
        Run("Popup_Vip.Init CashSpeed 0");
        Assert.Equal("Double speed", popup.NumText.text);
        // 19 diamonds, one short of the 20 this offer takes, leaves the popup open; with exactly
        // 20, the balance drops to 0.
        Data.currency.diamond = 19;
        Run("Popup_Vip.OnUseDiamond");
        Assert.True(popup.gameObject.activeSelf);
        Data.currency.diamond = 20;
        Run("Popup_Vip.OnUseDiamond");
        Assert.Equal(0, Data.currency.diamond);
        // The diamond claim gives an 1800-second interval and one count, and it sends exactly one
        // cost report.
        Assert.Equal((1800f, 1), (Data.doubleEarn.time, Data.doubleEarn.count));
        Assert.Equal(1800f, MainMenuBar.MaxValue);
        Assert.Single(server.Reports, r => r.Key == "cost");

        popup.gameObject.SetActive(true);
        // Closing grants nothing: money and the earn count stay the same, and an interstitial
        // shows for the close placement.
        Run("Popup_Vip.Init Tuhao 7000", "Popup_Vip.OnClose");
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(5000, Data.currency.Money);
        Assert.Equal(1, Data.doubleEarn.count);
        Assert.Contains("interstitial shown for close_buff", Log);
    }

    [Fact]
    public void EachBoostTypeReportsItsPlacement()
    {
        Start();
        // Each VipType is watched by ad in declaration order with amount 1; the placements come
        // back as 1, 2, 3 and 6, and Substring(25) strips the 25-character reward prefix.
        foreach (var type in Enum.GetValues<VipType>()) Run("Popup_Vip.Init " + type + " 1", "Popup_Vip.OnWatchAd");
        Assert.Equal(new[] { 1, 2, 3, 6 }, AdLocs());
        Assert.Equal(new[] { "bus", "vip_car", "cash_speed", "tuhao" },
            Log.Split('\n').Where(l => l.StartsWith("[sdk] onRewardedAdReward ")).Select(l => l.Substring(25).Trim()));
    }

    [Fact]
    public void DoubleEarnAdAddsAnIntervalAndAtTask18TheFirstUseIsFreeOnce()
    {
        Start();
        // 2000 seconds are saved and then reloaded by a second Start, so the view opens near 2000
        // on a 3600 bar.
        Data.doubleEarn.time = 2000;
        GameDataManager.instance.SaveData();
        Start();
        var view = Find<AdView>();
        Run("GraphController.GoToNodeByName AdView", "AdView.OnShow", "wait 0.1");
        Assert.False(UIView.GetViews("Transport", "AdView")[0].IsHidden);
        Assert.False(view.FreeBtn.gameObject.activeSelf);
        Assert.Equal(3600f, view.progressor.MaxValue);
        Assert.InRange(view.progressor.Value, 1999, 2000);

        Run("AdView.WatchAd");
        // One ad adds 1800 to the bar's max, taking 3600 to 5400 on both the view and the main
        // menu, and the first of three markers lights.
        Assert.Equal(5400f, view.progressor.MaxValue);
        Assert.Equal(5400f, MainMenuBar.MaxValue);
        Assert.Equal(new[] { true, false, false }, Markers(view));
        Assert.True(Find<EffectsManager>().uiStar.activeSelf);
        Assert.Equal(new[] { 5 }, AdLocs());

        // At task 18 the free button shows; using it adds 1800 again, to 7200, and raises the
        // count to 2 with no new ad report, then hides the view.
        Data.newTask.id = 18;
        Run("AdView.OnShow");
        Assert.True(view.FreeBtn.gameObject.activeSelf);
        Run("AdView.WatchAd");
        Assert.Equal(2, Data.doubleEarn.count);
        Assert.Equal(7200f, view.progressor.MaxValue);
        Assert.Single(AdLocs());
        Assert.True(UIView.GetViews("Transport", "AdView")[0].IsHidden);
        Assert.False(UIView.GetViews("Transport", "MainMenu")[0].IsHidden);

        // After a restart, task 18 no longer offers the free use.
        Start();
        Data.newTask.id = 18;
        Run("AdView.OnShow");
        Assert.False(Find<AdView>().FreeBtn.gameObject.activeSelf);
    }

    [Fact]
    public void TheThirdAdLightsAllMarkersThenHidesThemAndTheFourthLightsOne()
    {
        Start();
        var view = Find<AdView>();
        // A count of 2 makes this the third ad: all markers light and stay on past 0.9 s but are
        // off by 1.1 s, and the next ad lights only the first again.
        Data.doubleEarn.count = 2;
        Run("AdView.WatchAd");
        Assert.Equal(new[] { true, true, true }, Markers(view));
        Run("wait 0.9");
        Assert.Equal(new[] { true, true, true }, Markers(view));
        Run("wait 0.2");
        Assert.Equal(new[] { false, false, false }, Markers(view));
        Run("AdView.WatchAd");
        Assert.Equal(new[] { true, false, false }, Markers(view));
    }
}
