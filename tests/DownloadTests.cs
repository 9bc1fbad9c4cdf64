/*
 * Runs the downloader scene until it hands over to the PreLoader, sampling the download bar on
 * every frame along the way. It then checks the requests made to StandInServers, the progress bar
 * and its texts, and what the services and save reported during startup.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DownloadTests
{
    [Fact]
    public void TheContentBundleDownloadsWithAMovingBarThenThePreLoaderLoads()
    {
        World.Fresh();
        Scenes.Downloader();
        DownloadBar bar = Object.FindObjectOfType<DownloadBar>();
        List<float> widths = new List<float>();
        List<string> texts = new List<string>();
        // Each frame of the wait records the bar's fill width and its two texts, for up to 300
        // frames, while everything logged is captured.
        string log = ConsoleLog.While(() => Assert.True(HostLoop.RunUntil(delegate
        {
            widths.Add(bar.fill.width);
            texts.Add(bar.statusText.Text + " " + bar.progressText.Text);
            return Application.loadedLevelName == "PreLoader";
        }, 300)));

        Assert.Contains("[SponsorPay] started for user " + UniqueId.Id, log);
        Assert.Contains("[Tapjoy] connected", log);
        // Startup writes save version 3 into the player's save.
        Assert.Equal(3, ValteRixPlayerPrefs.GetInt("SaveVersion"));

        // The file size is asked for before the bundle itself is fetched.
        Assert.Contains("/Amazon/filesize.php?file=rwscenes_android_etc.unity3d", StandInServers.Served);
        Assert.Contains("/Amazon/rw_1_4_5_amazon/rwscenes_android_etc.unity3d", StandInServers.Served);
        // A width strictly between 100 and 500 shows the bar moved through a middle value rather
        // than jumping from empty to full.
        Assert.Contains(widths, w => w > 100f && w < 500f);
        // The last sample is the full width of 600.
        Assert.Equal(600f, widths[widths.Count - 1]);
        Assert.Contains(texts, t => t.StartsWith("Downloading artwork... ") && t.Contains("/1.65 MB ("));
        // The last text shows the whole 1.65 MB at 100.00%.
        Assert.Equal("Loading... 1.65/1.65 MB (100.00%)", texts[texts.Count - 1]);
        Assert.True(HostLoop.RunUntil(() => GameManager.Instance.CurrentState == GameManager.State.MainMenu, 600));
        // The PreLoader's data manager gives way to the one the downloader kept.
        Assert.Single(Object.FindObjectsOfType(typeof(DataManager)));
    }
}
