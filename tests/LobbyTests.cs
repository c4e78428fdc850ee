using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Normal.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Host, Input, Cursor, Console.Error and Application are process-wide, so every test starts from a
/// reset host and tests run one at a time.
/// </summary>
public class LobbyTests
{
    readonly Lobby lobby;

    public LobbyTests()
    {
        // Reset must come before the Lobby is built, or the new scene would start with objects,
        // held keys and timers left by the previous test.
        Host.Reset();
        lobby = new Lobby();
    }

    [Fact]
    public void StartWithValidNameStoresItJoinsLobbyAndHidesMenu()
    {
        var player = lobby.Join("Alice");

        Assert.Equal("Alice", lobby.realtime.GetComponent<playernameHolder>().name);
        Assert.Equal("Lobby", lobby.realtime.room.name);
        Assert.False(GameObject.Find("Canvas"));
        Assert.False(lobby.invalidText.activeSelf);
        Assert.NotNull(player);
    }

    [Theory]
    [InlineData("")]
    [InlineData(" ")]
    [InlineData("a&b")]
    [InlineData("say \"hi\"")]
    [InlineData("100%")]
    public void InvalidNameShowsInvalidTextForThreeSecondsAndJoinsNothing(string name)
    {
        Assert.Null(lobby.Join(name));
        Assert.True(lobby.invalidText.activeSelf);
        Assert.Null(lobby.realtime.room);

        // 2.9 s still shows the text and 0.1 s more hides it, which pins the timeout to three
        // seconds.
        Host.Run(2.9f);
        Assert.True(lobby.invalidText.activeSelf);
        Host.Run(0.1f);
        Assert.False(lobby.invalidText.activeSelf);
    }

    [Fact]
    public void QuitQuits()
    {
        lobby.quitButton.onClick.Invoke();

        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void JoiningSpawnsOwnedNamedPlayerEndsMenuAndManagerSurvivesSceneLoads()
    {
        var player = lobby.Join("Zorvix_1");

        Assert.True(player.realtimeView.isOwnedLocallySelf);
        Assert.Equal("Zorvix_1", player.playernametag.text);
        Assert.True(player.mask.activeSelf);
        Assert.False(lobby.music);
        Assert.False(lobby.menuCamera.activeSelf);
        SceneManager.LoadScene("UpdateEM");
        Assert.True(lobby.realtime.GetComponent<PlayerManager>());
        Assert.False(lobby.ground);
    }

    [Fact]
    public void LocalPlayerTakesCameraWalksRunsJumpsLooksAndRespawns()
    {
        var player = lobby.Join("Alice");
        var camera = player.playerCamera;
        Assert.True(camera.GetComponent<AudioListener>().enabled);
        Assert.Equal(1, camera.depth);
        Assert.Same(camera, Camera.main);
        Assert.Same(player.gameObject, lobby.coffeeMachine.player);
        Assert.Equal(6, player.stepsManager.gameObject.layer);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(player.mask.activeSelf);

        Input.Hold(KeyCode.W);
        Host.Run(1);
        Assert.Equal(1, player.pt._playermovemode);
        // One second of walking covers 7.5 units, so the walk speed is 7.5 per second.
        Assert.Equal(7.5f, player.transform.position.z, 1);
        Assert.Equal(7.5f, player.pt._velocityz, 3);
        Assert.InRange(camera.fieldOfView, 75, 80);
        Input.Hold(KeyCode.LeftShift);
        Host.Run(1);
        Assert.Equal(2, player.pt._playermovemode);
        // Running for one more second adds 11.5 units: 7.5 + 11.5 = 19, so the run speed is 11.5.
        Assert.Equal(19f, player.transform.position.z, 1);
        Assert.InRange(camera.fieldOfView, 85, 90);

        Input.Release(KeyCode.W);
        Input.Hold(KeyCode.Space);
        Host.Run(0.2f);
        Assert.InRange(player.transform.position.y, 1.5f, 2f);
        Input.Release(KeyCode.Space);
        Host.Run(1);
        // After the jump the player is back on the ground at y 0.5 and idle again.
        Assert.Equal(0.5f, player.transform.position.y, 3);
        Assert.Equal(0, player.playerMoveMode);

        Input.SetAxis("Mouse Y", -50);
        Input.SetAxis("Mouse X", 45);
        Host.Frame();
        // -0.7071 is -sin 45°, so the camera pitches 45 degrees down. A forward.x of 1 on the body
        // means a 90-degree yaw.
        Assert.Equal(-0.7071f, camera.transform.forward.y, 3);
        Assert.Equal(1, player.transform.forward.x, 3);
        // The head must point where the camera looks, after the fixed Euler(0, 90, -90) offset
        // between the two.
        Assert.Equal(0, (camera.transform.rotation * Quaternion.Euler(0, 90, -90) * Vector3.forward - player.head.forward).magnitude, 4);

        // Falling below the map resets the player to (0, 10, 0) and sets the field of view to 100.
        player.transform.position = new Vector3(5, -50, 5);
        Host.Frame();
        Assert.Equal(new Vector3(0, 10, 0), player.transform.position);
        Assert.Equal(100, camera.fieldOfView);
    }

    [Fact]
    public void FootstepsFollowMoveModeAndGroundAndStopInTheAir()
    {
        var steps = lobby.Join("Alice").stepsManager;
        // Sums the plays over every clip of one surface, whichever clip was picked.
        int Played(List<AudioSource> sources) => sources.Sum(s => s.timesPlayed);
        Host.Run(1);
        Assert.Equal(0, Played(steps.grassSteps));
        Input.Hold(KeyCode.W);
        Host.Run(2);
        // Walking for 2 s plays 4 steps, one every half second.
        Assert.Equal(4, Played(steps.grassSteps));

        Input.Release(KeyCode.W);
        lobby.ground.material = new Material("Planks");
        Host.Frame();
        Input.Hold(KeyCode.W);
        Input.Hold(KeyCode.LeftShift);
        Host.Run(1);
        // Running for 1 s also plays 4, so steps come twice as fast while running.
        Assert.Equal(4, Played(steps.woodSteps));
        lobby.ground.material = new Material("Cloud");
        Host.Run(1);
        Assert.Equal(4, Played(steps.cloudSteps));
        // The rug is ground with no known surface, and stepping on it must not make StepsManager
        // log an error.
        Scenes.Box("Rug", steps.transform.position - new Vector3(0, 0.4f, 0), new Vector3(2, 0.2f, 2));
        Assert.DoesNotContain("StepsManager", ErrorsWhile(() => Host.Frame()));

        // Lifting the parent puts the feet in the air. One frame is run before counting, so only
        // airborne time is measured.
        steps.transform.parent.position = new Vector3(0, 30, 0);
        Host.Frame();
        int before = Played(steps.cloudSteps);
        Host.Run(1);
        Assert.Equal(before, Played(steps.cloudSteps));
    }

    [Fact]
    public void NameTagFacesAwayFromTheCamera()
    {
        var tag = lobby.Join("Alice").playernametag.transform;
        tag.localPosition = new Vector3(3, 1, 4);
        Host.Frame();

        var away = (tag.position - Camera.main.transform.position).normalized;
        // A dot product of 1 means the tag's forward points along the line from the camera to the
        // tag.
        Assert.Equal(1, Vector3.Dot(away, tag.forward), 4);
    }

    /// <summary>A second client joins the lobby; its copy of the given player.</summary>
    static PlayerController OtherClientsCopy(PlayerController player)
    {
        // The local player is renamed so that Find returns the second client's copy and not this
        // one.
        player.name = "Mine";
        Scenes.Make("Other").AddComponent<Realtime>().Connect("Lobby");
        return GameObject.Find("Player Object").GetComponent<PlayerController>();
    }

    [Fact]
    public void OtherClientSeesNameMovesAndPosition()
    {
        var player = lobby.Join("Alice");
        var copy = OtherClientsCopy(player);
        Host.Frame();

        Assert.False(copy.realtimeView.isOwnedLocallyInHierarchy);
        Assert.Equal("Alice", copy.playernametag.text);
        Input.Hold(KeyCode.W);
        Host.Run(0.5f);
        Assert.True(copy.anim.GetBool("isWalking"));
        Assert.False(copy.anim.GetBool("isRunning"));
        Input.Hold(KeyCode.LeftShift);
        Host.Run(0.5f);
        Assert.True(copy.anim.GetBool("isRunning"));
        Assert.Equal(11.5f, copy.pt._velocityz, 3);
        // Renaming the first copy makes the next Find return the late joiner's copy. That copy
        // must get the current mode and speed at once.
        copy.name = "Seen";
        var late = OtherClientsCopy(player).pt;
        Assert.Equal(2, late._playermovemode);
        Assert.Equal(11.5f, late._velocityz, 3);
        Input.Release(KeyCode.W);
        Host.Run(0.1f);
        Assert.Equal(player.transform.position, copy.transform.position);
        // A nonzero z rules out both objects just sitting at the origin.
        Assert.NotEqual(0, copy.transform.position.z);
    }

    [Fact]
    public void KnockedFromAnotherClientRagdollsTheOwnersPlayerForFiveSeconds()
    {
        var player = lobby.Join("Alice");
        var copy = OtherClientsCopy(player).pt;
        // The knock is set on the copy the other client sees, yet it must ragdoll the owner's
        // player.
        copy.SetKnocked(true);
        Host.Run(0.05f);

        Assert.True(player.ragModel.activeSelf);
        Assert.False(player.normModel.activeSelf);
        Assert.All(player.objectsToRequestOwnership, bone => Assert.True(bone.GetComponent<RealtimeTransform>().enabled));
        // 0.05 + 4.9 s is still ragdolled and 0.1 s more is not, which brackets five seconds.
        Host.Run(4.9f);
        Assert.True(player.ragModel.activeSelf);
        Host.Run(0.1f);
        Assert.False(player.ragModel.activeSelf);
        Assert.True(player.normModel.activeSelf);
        Host.Run(1);
        // A second knock after recovering must work again, so the knocked state is cleared on
        // recovery.
        copy.SetKnocked(true);
        Host.Run(1);
        Assert.True(player.ragModel.activeSelf);
    }

    [Fact]
    public void CoffeeMachineFreezesPlayerForSuperGarioAndFreesItOnceUnloadedAndASecondPassed()
    {
        var player = lobby.Join("Alice");
        var superGario = SceneManager.GetSceneByName("Super Gario");
        Input.Hold(KeyCode.S);
        Host.Run(1);

        Assert.True(superGario.isLoaded);
        Assert.False(player.enabled);
        Assert.False(player.characterController.enabled);
        Input.Release(KeyCode.S);
        Input.Hold(KeyCode.D);
        // Unloading the scene does not free the player by itself; the player is freed within the
        // following half second.
        Host.Run(0.3f);
        Assert.False(superGario.isLoaded);
        Assert.False(player.enabled);
        Host.Run(0.5f);
        Assert.True(player.enabled);
        Assert.True(player.characterController.enabled);
        float x = player.transform.position.x;
        Host.Run(0.2f);
        // D is still held, so a freed player moves towards +x.
        Assert.True(player.transform.position.x > x);
    }

    [Fact]
    public void GarioRunsAtSeventeenAndJumpsAtTen()
    {
        SceneManager.LoadScene("Super Gario", LoadSceneMode.Additive);
        var gario = GameObject.Find("Gario").GetComponent<Rigidbody>();
        Input.Hold(KeyCode.A);
        Host.Run(0.5f);

        Assert.Equal(-17, gario.velocity.x);
        Assert.InRange(gario.transform.position.x, -12.9f, -12.1f);
        Input.Hold(KeyCode.Space);
        Host.Frame();
        Input.Release(KeyCode.Space);
        Input.Release(KeyCode.A);
        // Releasing A keeps the horizontal speed until the next physics step.
        Assert.Equal(-17, gario.velocity.x);
        Assert.Equal(10, gario.velocity.y);
        Host.Run(1);
        Assert.InRange(gario.transform.position.y, 499, 500);
        Host.Run(1.5f);
        Assert.Equal(494.5f, gario.transform.position.y);
        // Holding Space on the ground for 2.5 s leaves Gario resting at 494.5.
        Input.Hold(KeyCode.Space);
        Host.Run(2.5f);
        Assert.Equal(494.5f, gario.transform.position.y);
    }

    [Fact]
    public void PortalTurnsThePlayerAroundAtKnobl()
    {
        var player = lobby.Join("Alice");
        Input.Hold(KeyCode.D);
        Host.Run(0.7f);

        // Walking for 0.7 s reaches the portal, which places the player at z 20 facing -z. Holding
        // D then moves it towards -x.
        Assert.Equal(20, player.transform.position.z);
        Assert.Equal(-1, player.transform.forward.z, 4);
        float x = player.transform.position.x;
        Host.Run(0.2f);
        Assert.True(player.transform.position.x < x);
    }

    [Fact]
    public void CatMeowsWhileThePlayerIsInItsTrigger()
    {
        // A crate inside the trigger must not make the cat meow; only the player does.
        Scenes.Box("Crate", lobby.cat.transform.position, Vector3.one);
        Host.Frame();
        Assert.False(lobby.cat.meow.isPlaying);

        lobby.Join("Alice");
        Input.Hold(KeyCode.A);
        Host.Run(0.7f);
        Assert.True(lobby.cat.meow.isPlaying);
        Host.Run(0.5f);
        Assert.False(lobby.cat.meow.isPlaying);
    }

    [Fact]
    public void SkyboxFollowsThePlayersDepthOnceConnected()
    {
        Host.Run(0.5f);
        // No skybox is set before a player exists.
        Assert.Null(RenderSettings.skybox);

        var player = lobby.Join("Alice");
        Host.Frame();
        Assert.Same(lobby.sky.skybox2, RenderSettings.skybox);
        player.transform.position = new Vector3(0, 0.5f, -600);
        Host.Frame();
        Assert.Same(lobby.sky.skybox1, RenderSettings.skybox);
    }

    [Fact]
    public void SpeakerTalksOnLoudPartsAndComplainsWithoutASource()
    {
        Host.Run(0.2f);
        Assert.Same(lobby.speaker.sprite1, lobby.speaker.mat.sprite);
        // Sample 3000 is at a loud part of the clip.
        lobby.speaker.audioSource.timeSamples = 3000;
        Host.Run(0.2f);
        Assert.Same(lobby.speaker.sprite2, lobby.speaker.mat.sprite);

        Assert.Contains("audloudness.Awake: there was no audioSource set.", ErrorsWhile(() => Scenes.Make("Mute").AddComponent<audloudness>()));
    }

    /// <summary>What the game logs as errors while the action runs.</summary>
    static string ErrorsWhile(Action action)
    {
        var errors = new StringWriter();
        Console.SetError(errors);
        action();
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        return errors.ToString();
    }
}
