/*
 * Drives the sample scenes through a simulated host: each test builds a scene with Scenes,
 * advances it with Host.Run or Host.Frame while feeding Input, then asserts on transforms,
 * physics, ownership or quitting. Because the constructor calls Host.Reset and xUnit makes a new
 * instance per test, shared host state starts fresh for every test.
 */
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
        // After 1.4 seconds the update scene must not be loaded yet.
        Host.Run(1.4f);
        Assert.False(SceneManager.GetSceneByName("UpdateEM").isLoaded);

        var clock = Stopwatch.StartNew();
        // The scene loads only after the offline check finishes, so frames are pumped with real
        // sleeps up to a 15 second wall-clock limit.
        while (!SceneManager.GetSceneByName("UpdateEM").isLoaded && clock.Elapsed.TotalSeconds < 15)
        {
            Host.Frame();
            Thread.Sleep(5);
        }
        Assert.True(SceneManager.GetSceneByName("UpdateEM").isLoaded);
        Assert.False(GameObject.Find("Version"));
        // The waits of 6.9 and 0.2 seconds, 7.1 in total, bracket the seven-second quit delay:
        // there is no quit just before it and a quit just after it.
        Host.Run(6.9f);
        Assert.False(Application.quitCalled);
        Host.Run(0.2f);
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void CubeSpawnsOwnedAtOneUpAndItsOwnerMovesItAtFive()
    {
        Scenes.CubeSample().Connect("Cubes");
        var cube = GameObject.Find("CubePlayer");
        Assert.Equal(Vector3.up, cube.transform.position);
        Assert.True(cube.GetComponent<RealtimeView>().isOwnedLocallySelf);
        cube.name = "Mine";
        // A second Realtime joins room "Cubes", and the replica is found by name because the
        // original was renamed to "Mine".
        Scenes.Make("Other").AddComponent<Realtime>().Connect("Cubes");
        var copy = GameObject.Find("CubePlayer");

        Input.Hold(KeyCode.D);
        Input.Hold(KeyCode.W);
        Host.Run(1);
        // After one second at speed five, x goes from 0 to 5 and y goes from 1 to 6.
        Assert.Equal(5, cube.transform.position.x, 3);
        Assert.Equal(6, cube.transform.position.y, 3);
        Assert.False(copy.GetComponent<RealtimeView>().isOwnedLocallySelf);
        Input.Release(KeyCode.D);
        Input.Release(KeyCode.W);
        // One frame after the keys are released, the replica must have caught up with the owner's
        // position.
        Host.Frame();
        Assert.Equal(cube.transform.position, copy.transform.position);
    }

    [Fact]
    public void HoverbirdHangsTheCameraOnItsTargetTurnsFliesJumpsOnceAndFacesItsVelocity()
    {
        Scenes.HoverbirdSample(out var constraint).Connect("Birds");
        var bird = GameObject.Find("Hoverbird").GetComponent<HoverbirdPlayer>();
        var body = bird.GetComponent<Rigidbody>();
        Assert.Same(bird.cameraTarget, constraint.GetSource(0).sourceTransform);
        Assert.Equal(new Vector3(0, 1, -4), constraint.GetTranslationOffset(0));
        Assert.Equal(new Vector3(15, 0, 0), constraint.GetRotationOffset(0));

        // A single frame of 22.5 on Mouse X must turn the camera target to face +x.
        Input.SetAxis("Mouse X", 22.5f);
        Host.Frame();
        Input.SetAxis("Mouse X", 0);
        Assert.Equal(1, bird.cameraTarget.forward.x, 4);
        Input.Hold(KeyCode.W);
        Host.Run(1.5f);
        // Holding W flies along that turned direction, reaching a speed of about 6 after 1.5
        // seconds, and the Character model faces the velocity.
        Assert.InRange(body.velocity.x, 5.9f, 6f);
        Assert.Equal(0, body.velocity.z, 3);
        Assert.Equal(1, GameObject.Find("Character").transform.forward.x, 2);

        Input.Hold(KeyCode.Space);
        Host.Run(0.25f);
        Assert.True(bird.transform.position.y > 1);
        Input.Release(KeyCode.Space);
        // Space is pressed again while the bird is airborne, and the vertical velocity is then
        // bounded between 3 and 4.5.
        Input.Hold(KeyCode.Space);
        Host.Frame();
        Host.Frame();
        Assert.InRange(body.velocity.y, 3, 4.5f);
        Host.Run(2);
        // Two seconds later the bird rests at a height of 0.5.
        Assert.Equal(0.5f, bird.transform.position.y);
    }

    [Fact]
    public void MouthOpensWithTheVoice()
    {
        var mouth = Scenes.VoiceMouth();
        var voice = mouth.GetComponent<RealtimeAvatarVoice>();
        voice.voiceVolume = 1;
        Host.Run(0.25f);
        // Full volume opens the mouth to a scale of 1 within a quarter second, and silence closes
        // it to 0.1.
        Assert.Equal(1, mouth.mouth.localScale.y, 3);
        voice.voiceVolume = 0;
        Host.Run(0.25f);
        Assert.Equal(0.1f, mouth.mouth.localScale.y, 3);
    }

    [Fact]
    public void OculusFloorOriginStopsAskingWithoutThePlugin()
    {
        Scenes.Make("Rig").AddComponent<OculusSetFloorTrackingOriginWithoutPlugin>();
        Host.Frame();
        // The private static flag is read through reflection, and one frame without the plugin
        // must have set it.
        var stopped = typeof(OculusSetFloorTrackingOriginWithoutPlugin).GetField("__stopTryingToSetTrackingOrigin", BindingFlags.NonPublic | BindingFlags.Static);
        Assert.True((bool)stopped.GetValue(null));
    }
}
