using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Normal.Realtime;
using Normal.Realtime.Examples;
using Normal.Realtime.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SampleTests
{
    public SampleTests() => Host.Reset();

    [Fact]
    public void OfflineVersionCheckLoadsUpdateSceneThatQuitsSevenSecondsLater()
    {
        Scenes.VersionCheck();
        Host.Run(1.4f);
        Assert.False(SceneManager.GetSceneByName("UpdateEM").isLoaded);

        var clock = Stopwatch.StartNew();
        while (!SceneManager.GetSceneByName("UpdateEM").isLoaded && clock.Elapsed.TotalSeconds < 15)
        {
            Host.Frame();
            Thread.Sleep(5);
        }
        Assert.True(SceneManager.GetSceneByName("UpdateEM").isLoaded);
        Assert.False(GameObject.Find("Version"));
        Host.Run(6.9f);
        Assert.False(Application.quitCalled);
        Host.Run(0.2f);
        Assert.True(Application.quitCalled);
    }
}
