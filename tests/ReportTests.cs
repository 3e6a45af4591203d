/*
 * Drives NetworkUtil's start, cost, data and ad reports through a running scene, then checks what
 * a local report server received and how its ad-settings reply rewrites Config. A module
 * initializer finds a free loopback port before any test runs and publishes it in
 * TALTERIX_REPORT_URL. Each test then either serves on that port through Serve or leaves it
 * unbound, so every post fails to connect. The six Config fields that replies may change are
 * captured before each test body and written back in Dispose, so one test's ad settings never
 * reach the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using PassengerTransportTycoon;
using UnityEngine;
using Xunit;

/// <summary>
/// NetworkUtil's reports, through the report server stand-in. NetWorkURL is read once in a process,
/// so TALTERIX_REPORT_URL is set to a free loopback port when the test assembly loads; each test
/// starts its server there, or none for a server that is down.
/// </summary>
public class ReportTests : SceneTest
{
    /// <summary>
    /// Set once by PointReportsHere; every ReportServer in this class binds this port, so the URL
    /// that NetworkUtil read at load still points at it.
    /// </summary>
    private static int port;
    private readonly string settings;
    /// <summary>
    /// A field initializer runs before the constructor, so this records Config before the test
    /// touches it; Dispose restores from it, and the failure tests compare against it.
    /// </summary>
    private readonly object[] before = Snapshot();
    private ReportServer server;

    [ModuleInitializer]
    internal static void PointReportsHere()
    {
        // Port 0 lets the OS pick a free port; the probe is disposed at once, releasing the port
        // for the tests to bind again.
        using (var probe = new ReportServer(0, ""))
        {
            port = new Uri(probe.Url).Port;
            Environment.SetEnvironmentVariable("TALTERIX_REPORT_URL", probe.Url);
        }
    }

    public ReportTests()
    {
        Directory.CreateDirectory(DataDir);
        settings = Path.Combine(DataDir, "online-param.json");
    }

    private static object[] Snapshot() =>
        new object[] { Config.CODEID, Config.RATE, Config.TOTAL_GDT_SHOW_COUNT, Config.TIPS, Config.TIP, Config.LastFacilityID01 };

    /// <summary>Starts the server with these ad settings (null: no settings file, so it answers 500).</summary>
    private void Serve(string json)
    {
        if (json != null) File.WriteAllText(settings, json);
        // Always binds the shared port; Dispose closes this server before the next test binds the
        // port again.
        server = new ReportServer(port, settings);
    }

    public override void Dispose()
    {
        server?.Dispose();
        // The casts follow Snapshot's order: indexes 2 and 5 are ints and the rest are strings.
        Config.CODEID = (string)before[0];
        Config.RATE = (string)before[1];
        Config.TOTAL_GDT_SHOW_COUNT = (int)before[2];
        Config.TIPS = (string)before[3];
        Config.TIP = (string)before[4];
        Config.LastFacilityID01 = (int)before[5];
        base.Dispose();
    }

    [Fact]
    public void ReportsReachTheServerAndItsAdSettingsChangeConfig()
    {
        Serve(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs/ReportServer/online-param.json")));
        Start();
        Run("NetworkUtil.PostStart", "NetworkUtil.PostData 2 1", "NetworkUtil.PostGame true",
            "NetworkUtil.PostAD 4 1 1 0 1 reward_video", "NetworkUtil.PostAdConfig", "wait 0.1");

        // Five calls yield exactly these four keys in this order: start, cost and data from the
        // three posts, then adv from PostAD. PostAdConfig leaves no entry, and the 0.1 s wait lets
        // the replies land before the asserts.
        Assert.Equal(new[] { "start", "cost", "data", "adv" }, server.Reports.Select(r => r.Key));
        var report = server.Reports.ToDictionary(r => r.Key, r => r.Value);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Config.UID);
        Assert.NotEqual("", Config.Channel);
        // The data report nests the shared identity fields under appInfo rather than at its top
        // level, so that sub-object is checked alongside the other three bodies.
        foreach (var app in new[] { report["start"], report["cost"], report["data"]["appInfo"], report["adv"] })
        {
            Assert.Equal(Config.UID, (string)app["uid"]);
            Assert.Equal(Config.Channel, (string)app["chn"]);
            Assert.Equal(Config.Pkg, (string)app["pkg"]);
            Assert.Equal(GameConfigNew.CurSceneIndex, (int)app["sceneId"]);
        }
        Assert.Equal(Config.UID, (string)report["start"]["deviceId"]);
        // The arguments 2 and 1 from "PostData 2 1" come back as type and opt.
        Assert.Equal((2, 1), ((int)report["cost"]["type"], (int)report["cost"]["opt"]));
        // This is 1 because Start counted today once before the post.
        Assert.Equal(1, (int)report["data"]["userInfo"]["activeDate"]);
        Assert.True((bool)report["data"]["isFirstSend"]);
        Assert.NotNull(report["data"]["dataInfo"]["currency"]);
        Assert.Equal((4, "reward_video"), ((int)report["adv"]["loc"], (string)report["adv"]["codeId"]));
        Assert.True(NetworkUtil.Instance.isStartSuccess);

        // The adv reply's code id and the shipped ad settings.
        Assert.Equal(("reward_video_2", "50", 5, 5), (Config.CODEID, Config.RATE, Config.TOTAL_GDT_SHOW_COUNT, Config.LastFacilityID01));
        // The tip list comes from the shipped settings file, and TIP must be one of its
        // comma-separated entries.
        Assert.Equal("Bonus videos are used up for today,Come back tomorrow for more bonus videos", Config.TIPS);
        Assert.Contains(Config.TIP, Config.TIPS.Split(','));
    }

    [Fact]
    public void ActiveDaysCountEachDayOnce()
    {
        // Days are stamped as DayOfYear, so on 1 January today - 1 is 0, which still differs from
        // today and still counts as another day.
        int today = DateTime.Today.DayOfYear;
        (int, int) Days() => (PlayerPrefs.GetInt("activeDate"), PlayerPrefs.GetInt("activeDate_Time"));

        Start();
        // The first Start counts the day and stamps it; a second Start on the same day changes
        // neither value.
        Assert.Equal((1, today), Days());
        Start();
        Assert.Equal((1, today), Days());

        // Last counted on another day: one more, and the stamp moves to today.
        PlayerPrefs.SetInt("activeDate_Time", today - 1);
        Start();
        Assert.Equal((2, today), Days());
        Start();
        Assert.Equal((2, today), Days());
    }

    [Fact]
    public void ServerDownOrFailingChangesNothing()
    {
        // Serve is not called, so nothing listens on the port and each post fails to connect.
        Start();
        Run("NetworkUtil.PostStart", "NetworkUtil.PostAD 4 1 1 0 1 reward_video", "NetworkUtil.PostAdConfig", "wait 0.1");
        Assert.Contains("Cannot connect", Log);
        // The failed start must clear isStarting as well as leave isStartSuccess false.
        Assert.False(NetworkUtil.Instance.isStarting);
        Assert.False(NetworkUtil.Instance.isStartSuccess);
        Assert.Equal(before, Snapshot());

        // A server now runs but has no settings file, so the ad report still arrives while the
        // settings request fails.
        Serve(null);
        Run("NetworkUtil.PostAD 4 1 1 0 1 reward_video", "NetworkUtil.PostAdConfig", "wait 0.1");
        // The failing settings request is answered but recorded under no key.
        Assert.Equal(new[] { "adv" }, server.Reports.Select(r => r.Key));
        Assert.Contains("500", Log);
        Assert.Equal(before, Snapshot());
    }

    [Fact]
    public void EmptyCodeIdAndAbsentSettingsKeepConfig()
    {
        // Here codeId is empty and param holds only video, so CODEID keeps its old value; of the
        // snapshot fields, only RATE (index 1) takes the value 7.
        Serve("{\"codeId\":\"\",\"param\":{\"video\":\"7\"}}");
        Start();
        Run("NetworkUtil.PostAD 4 1 1 0 1 reward_video", "NetworkUtil.PostAdConfig", "wait 0.1");

        var expected = (object[])before.Clone();
        expected[1] = "7";
        Assert.Equal(expected, Snapshot());
    }
}
