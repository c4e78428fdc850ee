// The scenes, laid out in code as the Unity editor would hold them: the lobby with its start menu, props and the
// "Player Object" prefab, the "Super Gario" and "UpdateEM" scenes, and Normcore's sample scenes.
// The example and the tests share them.
using System.Collections.Generic;
using System.Reflection;
using Normal.Realtime;
using Normal.Realtime.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the whole lobby in its constructor and keeps the pieces the example and tests reach into.
/// Join then drives the start menu through the same Start button a player would press.
/// </summary>
public class Lobby
{
    public readonly Realtime realtime;
    public readonly TMP_Text nameField;
    public readonly GameObject invalidText, menuCamera;
    public readonly Button startButton, quitButton;
    public readonly AudioSource music;
    public readonly Renderer ground;
    public readonly cafeLoader coffeeMachine;
    public readonly portalScript portal;
    public readonly BlehCatScript cat;
    public readonly skyboxScirpt sky;
    public readonly audloudness speaker;

    public Lobby()
    {
        // These are registered before anything else, so later Realtime.Instantiate and
        // SceneManager.LoadScene calls by these names find a builder. An unknown prefab name makes
        // Instantiate's dictionary lookup throw, while an unknown scene only logs an error.
        Realtime.RegisterPrefab("Player Object", Scenes.PlayerObject);
        SceneManager.Register("Super Gario", Scenes.SuperGario);
        SceneManager.Register("UpdateEM", Scenes.UpdateEM);

        menuCamera = Scenes.Make("MenuCamera");
        menuCamera.AddComponent<Camera>();
        menuCamera.AddComponent<AudioListener>();
        // Tagged MainCamera so that Camera.main returns it while it is active and its Camera is
        // enabled. The PlayerManager below holds the same object as startMenuCamera.
        menuCamera.tag = "MainCamera";
        music = Scenes.Make("MenuMusic").AddComponent<AudioSource>();
        music.Play();

        var rt = Scenes.Make("Realtime");
        rt.tag = "RealtimeComponent";
        realtime = rt.AddComponent<Realtime>();
        var manager = rt.AddComponent<PlayerManager>();
        manager.Scherlock = music;
        manager.startMenuCamera = menuCamera;
        var holder = rt.AddComponent<playernameHolder>();

        var canvas = Scenes.Make("Canvas");
        var menu = canvas.AddComponent<StartmenuScript>();
        menu.canavasMenu = canvas;
        // The chained assignment gives the menu and the Lobby the same text component, so the name
        // Join types is the text the menu reads.
        menu.textInput = nameField = Scenes.Make("NameField", canvas).AddComponent<TextMeshPro>();
        menu.invalidText = invalidText = Scenes.Make("InvalidText", canvas);
        // Starts hidden. The example reads its activeSelf after Join to tell a rejected name from
        // no join at all.
        invalidText.SetActive(false);
        menu.ph = holder;
        menu.rt = realtime;
        startButton = Scenes.Make("Start", canvas).AddComponent<Button>();
        startButton.onClick.AddListener(menu.startGame);
        quitButton = Scenes.Make("Quit", canvas).AddComponent<Button>();
        quitButton.onClick.AddListener(menu.quitGame);

        // A collider's box comes from its position and scale, so this one spans y -1 to 0. Its top
        // at y 0 is what players land on.
        var floor = Scenes.Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(2000, 1, 2000));
        ground = floor.AddComponent<Renderer>();
        ground.material = new Material("Grass");

        // Props are 2-unit trigger boxes centred at y 1, so they stand on the ground from y 0 to
        // 2. Physics.Land skips triggers, so these props report overlaps instead of stopping
        // anything.
        coffeeMachine = Scenes.Box("CoffeMachine", new Vector3(0, 1, -6), new Vector3(2, 2, 2), true).AddComponent<cafeLoader>();
        portal = Scenes.Box("Portal", new Vector3(6, 1, 0), new Vector3(2, 2, 2), true).AddComponent<portalScript>();
        portal.knobl = new Vector3(6, 0.5f, 20);
        var catBox = Scenes.Box("Cat", new Vector3(-6, 1, 0), new Vector3(2, 2, 2), true);
        cat = catBox.AddComponent<BlehCatScript>();
        cat.meow = catBox.AddComponent<AudioSource>();

        sky = Scenes.Make("Sky").AddComponent<skyboxScirpt>();
        sky.skybox1 = new Material("Night");
        sky.skybox2 = new Material("Day");

        // Built inactive and switched on only at the end, once its source, clip, changeValue and
        // sprites are assigned, so the component is never active with those fields unset.
        var tv = Scenes.Make("Speaker", active: false);
        speaker = tv.AddComponent<audloudness>();
        speaker.audioSource = tv.AddComponent<AudioSource>();
        var samples = new float[4096];
        // The first 2048 of the 4096 samples alternate +0.5 and -0.5 and the rest stay 0, so the
        // clip is half loud and half silent. GetData wraps: reading 200 samples at offset 4000
        // gives 96 zeros, then the alternating start.
        for (int i = 0; i < 2048; i++) samples[i] = i % 2 == 0 ? 0.5f : -0.5f;
        speaker.audioSource.clip = new AudioClip(samples);
        speaker.changeValue = 0.1f;
        speaker.mat = tv.AddComponent<SpriteRenderer>();
        speaker.sprite1 = new Sprite { name = "talking" };
        speaker.sprite2 = new Sprite { name = "quiet" };
        tv.SetActive(true);
    }

    /// <summary>Types the name into the menu, presses Start and runs the first frame; the local player, if one joined.</summary>
    public PlayerController Join(string name)
    {
        nameField.text = name;
        Host.Frame();
        startButton.onClick.Invoke();
        Host.Frame();
        // The player is found by its Player tag rather than returned by the click, so this is null
        // when nothing tagged Player is active after the two frames.
        return GameObject.FindGameObjectWithTag("Player")?.GetComponent<PlayerController>();
    }
}

public static class Scenes
{
    /// <summary>
    /// Deactivates before parenting and positions after it, so 'at' is measured from the parent
    /// when one is given and from the world origin otherwise.
    /// </summary>
    public static GameObject Make(string name, GameObject parent = null, Vector3 at = default, bool active = true)
    {
        var go = new GameObject(name);
        if (!active) go.SetActive(false);
        go.transform.parent = parent?.transform;
        go.transform.localPosition = at;
        return go;
    }

    /// <summary>
    /// Size goes into localScale because the physics reads a collider's box from its transform. For
    /// example, a Box at y 1 with size 2 spans y 0 to 2.
    /// </summary>
    public static GameObject Box(string name, Vector3 at, Vector3 size, bool trigger = false)
    {
        var go = Make(name, null, at);
        go.transform.localScale = size;
        go.AddComponent<Collider>().isTrigger = trigger;
        return go;
    }

    /// <summary>Sets a serialized field, as the editor's inspector does.</summary>
    public static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    public static GameObject PlayerObject()
    {
        // The root starts inactive, as a prefab asset's does. Replica.AddCopy joins its views to a
        // client and owner and only then activates it, at (0, 1, 0) or wherever the room's first
        // copy stands.
        var root = Make("Player Object", null, new Vector3(0, 1, 0), false);
        var pc = root.AddComponent<PlayerController>();
        pc.characterController = root.AddComponent<CharacterController>();
        pc.realtimeView = root.AddComponent<RealtimeView>();
        root.AddComponent<RealtimeTransform>();
        pc.pt = root.AddComponent<PT_Script>();
        pc.playerCamera = Make("Camera", root, new Vector3(0, 0.4f, 0)).AddComponent<Camera>();
        // Disabled, so the menu camera's listener stays the only enabled one.
        pc.playerCamera.gameObject.AddComponent<AudioListener>().enabled = false;
        pc.head = Make("Head", root, new Vector3(0, 0.4f, 0)).transform;
        pc.mask = Make("Mask", pc.head.gameObject, active: false);
        pc.playernametag = Make("NameTag", root, new Vector3(0, 1, 0)).AddComponent<TextMeshPro>();
        pc.playernametag.gameObject.AddComponent<nameTagStyleScript>();
        pc.normModel = Make("Model", root);
        pc.anim = pc.normModel.AddComponent<Animator>();
        pc.anim2 = new RuntimeAnimatorController();
        pc.ragModel = Make("Ragdoll", root, active: false);
        // The bones' RealtimeTransforms start disabled, and Replica.Send skips disabled
        // transforms. Bone poses are therefore not shared until one is enabled and owned by the
        // sending client, as RequestOwnership makes it.
        pc.objectsToRequestOwnership = new List<GameObject> { Make("Hips", pc.ragModel), Make("Spine", pc.ragModel) };
        pc.objectsToRequestOwnership.ForEach(bone => bone.AddComponent<RealtimeTransform>().enabled = false);
        var feet = Make("Feet", root);
        feet.tag = "PlayerS";
        feet.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        // A solid 0.9-unit box centred on the player root. Physics.Land ignores colliders under
        // the mover, so it never stops the player's own fall, though it can stop other movers.
        feet.AddComponent<Collider>();
        pc.stepsManager = Make("Steps", root).AddComponent<StepsManager>();
        pc.stepsManager.pc = pc;
        // Two sources per surface, as children of the Steps object. The example sums their
        // timesPlayed to count footsteps per surface.
        List<AudioSource> Sources(string kind) => new List<AudioSource>
            { Make(kind + "1", pc.stepsManager.gameObject).AddComponent<AudioSource>(), Make(kind + "2", pc.stepsManager.gameObject).AddComponent<AudioSource>() };
        pc.stepsManager.grassSteps = Sources("Grass");
        pc.stepsManager.woodSteps = Sources("Wood");
        pc.stepsManager.cloudSteps = Sources("Cloud");
        return root;
    }

    public static void SuperGario()
    {
        // The floor's top is at 494 (493.5 plus half of 1). Gario has scale 1 and starts at 494.5,
        // so its bottom sits exactly on that top. Its first Rigidbody step therefore lands it back
        // at 494.5, grounded, instead of falling.
        Box("Floor", new Vector3(0, 493.5f, 0), new Vector3(30, 1, 1));
        var gario = Make("Gario", null, new Vector3(-4, 494.5f, 0));
        gario.AddComponent<Rigidbody>();
        gario.AddComponent<ddplayer>();
        Make("Level").AddComponent<cafescript>().player = gario;
    }

    public static void UpdateEM() => Make("UpdateNotice").AddComponent<CloseOut>();

    public static VersionChecker VersionCheck()
    {
        // Registers UpdateEM itself, so the version check can load that scene without a Lobby
        // having been built.
        SceneManager.Register("UpdateEM", UpdateEM);
        return Make("Version").AddComponent<VersionChecker>();
    }

    /// <summary>Normcore's cube sample: a Realtime whose manager spawns "CubePlayer" when it connects.</summary>
    public static Realtime CubeSample()
    {
        Realtime.RegisterPrefab("CubePlayer", () =>
        {
            var cube = Make("CubePlayer", active: false);
            cube.AddComponent<RealtimeView>();
            cube.AddComponent<RealtimeTransform>();
            cube.AddComponent<CubePlayer>();
            return cube;
        });
        var rt = Make("Realtime");
        var realtime = rt.AddComponent<Realtime>();
        // The manager's private _prefab gets an inactive object with the registered prefab's name,
        // as the inspector would hold the asset.
        Serialize(rt.AddComponent<CubePlayerManager>(), "_prefab", Make("CubePlayer", active: false));
        return realtime;
    }

    /// <summary>Normcore's hoverbird sample: ground, a camera with a ParentConstraint, and a Realtime whose manager spawns the bird.</summary>
    public static Realtime HoverbirdSample(out ParentConstraint cameraConstraint)
    {
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        Realtime.RegisterPrefab("Hoverbird", () =>
        {
            var bird = Make("Hoverbird", null, new Vector3(0, 0.5f, 0), false);
            bird.AddComponent<RealtimeView>();
            bird.AddComponent<RealtimeTransform>();
            bird.AddComponent<Rigidbody>();
            var player = bird.AddComponent<HoverbirdPlayer>();
            player.cameraTarget = Make("CameraTarget", bird, new Vector3(0, 1, 0)).transform;
            var character = Make("Character", bird);
            character.AddComponent<RealtimeTransform>();
            // The bird gets two RealtimeTransforms, on the root and on Character. Replica pairs
            // them across copies by their order in the hierarchy, which holds because every copy
            // comes from this one builder.
            Serialize(player, "_character", character.transform);
            return bird;
        });
        var camera = Make("Camera");
        camera.AddComponent<Camera>();
        cameraConstraint = camera.AddComponent<ParentConstraint>();
        // Kept inactive until the manager's private _camera and _prefab are set, so it is never
        // active with them empty.
        var rt = Make("Realtime", active: false);
        var realtime = rt.AddComponent<Realtime>();
        var manager = rt.AddComponent<HoverbirdPlayerManager>();
        Serialize(manager, "_camera", camera);
        Serialize(manager, "_prefab", Make("Hoverbird", active: false));
        rt.SetActive(true);
        return realtime;
    }

    /// <summary>Normcore's voice mouth: an avatar's voice and the mouth it moves.</summary>
    public static VoiceMouthMove VoiceMouth()
    {
        var head = Make("Head", active: false);
        head.AddComponent<RealtimeAvatarVoice>();
        var mouth = head.AddComponent<VoiceMouthMove>();
        mouth.mouth = Make("Mouth", head).transform;
        head.SetActive(true);
        return mouth;
    }
}
