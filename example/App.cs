/*
 * Runs the app's four scenes outside Unity, so they can be driven from the console or from tests.
 * The constructor hands Player.Run one builder per scene in build order. Each builder creates the
 * scene's objects and uses Wire to fill the scripts' private fields, much as a scene file would,
 * and keeps the objects that State reports on. Do turns a typed command into frame steps, a button
 * handler, a head rotation or a key press, then returns State. State prints one line for the
 * active scene: time, scene name and index, orientation, and a summary of that scene.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Albezo.Zenvirel.Instruction;
using Albezo.Zenvirel.IntroScene;
using Albezo.Zenvirel.LoadingScene.Graphics;
using Albezo.Zenvirel.MainScene.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.XR;
using Vuforia;

namespace Albezo.Zenvirel.Example
{
    /// <summary>
    /// The start, doing the host's part: builds the four scenes in build order as their scene files
    /// would, then runs typed commands (frames, clicks, head turns, keys), printing the state after each.
    /// </summary>
    public class App
    {
        /// <summary>
        /// Each wait is cut into frames of this length, so times resolve to 0.02 s; for example,
        /// wait 3.1 runs Math.Round(3.1 / 0.02) = 155 frames.
        /// </summary>
        private const float FrameTime = 0.02f;
        /// <summary>
        /// Do returns this instead of a state line for any command that doesn't match, including
        /// one whose numbers fail to parse.
        /// </summary>
        private const string Usage = "usage: wait SECONDS | tap next | tap skip | look YAW PITCH | key escape";

        /// <summary>
        /// Each scene's builder sets these fields. After that scene unloads they test false as
        /// Unity objects, which is why Tap and look check them before use.
        /// </summary>
        private ObbExtractor _extractor;
        private InstructionManager _instruction;
        private Button _next;
        private Button _skip;
        private Image[] _pages;
        private RawImage _spinner;
        private Transform _head;
        private Transform _follower;
        private Camera _arCamera;
        private Camera _vrCamera;
        private VideoPlayer _player;
        private ButtonInfo[] _buttons;
        private Material _focused;

        /// <summary>
        /// Player.Run resets time, XR, the tracker and the video background, then builds scene 0 at
        /// once, so the first State shows Intro at t=0.00 before any frame has run.
        /// </summary>
        public App(string streamingAssetsPath, string persistentDataPath)
        {
            // The state lines and typed numbers read the same on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.persistentDataPath = persistentDataPath;
            Player.Run(("Intro", BuildIntro), ("Instruction", BuildInstruction), ("Loading", BuildLoading),
                ("Main", BuildMain));
        }

        public static void Main(string[] args)
        {
            // Expects exactly the streaming-assets folder and the persistent-data folder; after
            // that, each input line is one command and gets one reply, until input ends.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: dotnet run --project example -- STREAMING_ASSETS_DIR PERSISTENT_DATA_DIR");
                return;
            }

            var app = new App(args[0], args[1]);
            Console.WriteLine(app.State());

            string line;
            while ((line = Console.ReadLine()) != null)
                Console.WriteLine(app.Do(line));
        }

        public string Do(string command)
        {
            // Empty entries are dropped, so repeated spaces are harmless, but the list patterns
            // need exact word counts, so an extra word falls to Usage.
            switch (command.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                case ["wait", var seconds] when float.TryParse(seconds, out var time):
                    // A zero or negative time runs no frames but still prints the state.
                    for (var frame = 0; frame < Math.Round(time / FrameTime); frame++)
                        Player.Step(FrameTime);
                    break;
                case ["tap", "next"]:
                    Tap(_next, () => _instruction.MoveToNextPage());
                    break;
                case ["tap", "skip"]:
                    Tap(_skip, () => _instruction.MoveToNextScene());
                    break;
                // Yaw goes to y and pitch to x because Transform.forward reads them that way; look
                // 90 0 faces +x, where the Ocean button stands. Outside Main, _head is null or
                // unloaded and the look is ignored.
                case ["look", var yaw, var pitch] when float.TryParse(yaw, out var y) && float.TryParse(pitch, out var x):
                    if (_head)
                        _head.eulerAngles = new Vector3(x, y, 0f);
                    break;
                case ["key", "escape"]:
                    // The key counts as pressed only during this one frame, since every Step
                    // overwrites Input.PressedKey.
                    Player.Step(FrameTime, KeyCode.Escape);
                    break;
                default:
                    return Usage;
            }

            return State();
        }

        public string State()
        {
            var scene = SceneManager.GetActiveScene();
            // For Instruction, page is the one-based index of the first enabled page, and 0 if
            // none is enabled; only _next's interactable is shown. Any index of 3 or above reports
            // Main.
            var sceneState = scene.buildIndex switch
            {
                0 => $"extracted={_extractor.AreExtracted}",
                1 => $"page={Array.FindIndex(_pages, p => p.enabled) + 1}/{_pages.Length} buttons={_next.interactable}",
                2 => $"spinner={_spinner.rectTransform.eulerAngles.z:0.0}",
                _ => MainState()
            };
            return $"t={Time.time:0.00} {scene.name}#{scene.buildIndex} {Screen.orientation} {sceneState}";
        }

        private string MainState()
        {
            // The tracker is made on first request from the X.xml/X.dat pairs in the persistent
            // folder, so datasets shows active over total for the files the intro copied.
            var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            // Focus is matched by reference: it is the button whose renderer currently holds the
            // shared Focused material, or none.
            var focus = _buttons.FirstOrDefault(b => b.GetComponent<Renderer>().material == _focused);
            var follower = _follower.eulerAngles;
            return $"xr={XRSettings.loadedDeviceName}({XRSettings.enabled}) background={VideoBackgroundManager.Instance.VideoBackgroundEnabled} " +
                $"datasets={tracker.GetActiveDataSets().Count()}/{tracker.GetDataSets().Count()} ar={_arCamera.enabled} " +
                $"vr={_vrCamera.gameObject.activeSelf} clip={_player.clip?.name} playing={_player.isPlaying} " +
                $"exposure={RenderSettings.skybox.GetFloat("_Exposure"):0.00} focus={focus?.gameObject.name ?? "none"} " +
                $"follower={follower.x:0}/{follower.y:0}/{follower.z:0}";
        }

        // As the event system does, a click reaches only a live, interactable button.
        private static void Tap(Button button, Action onClick)
        {
            if (button && button.interactable)
                onClick();
        }

        /// <summary>
        /// Sets private instance fields by name in place of serialized scene values. GetField sees
        /// only fields declared on T, and an unknown name gives null, so SetValue then throws. All
        /// wiring runs inside a builder, before the frame loop first calls Start.
        /// </summary>
        private static T Wire<T>(T script, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields)
                typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, value);
            return script;
        }

        private void BuildIntro()
        {
            var intro = new GameObject("Intro");
            _extractor = intro.AddComponent<ObbExtractor>();
            Wire(intro.AddComponent<IntroManager>(), ("_extractor", _extractor));
        }

        private void BuildInstruction()
        {
            _pages = Enumerable.Range(1, 3).Select(i => new GameObject("Page " + i).AddComponent<Image>()).ToArray();
            _next = new GameObject("Next").AddComponent<Button>();
            _skip = new GameObject("Skip").AddComponent<Button>();
            // Both buttons go in one array, so the manager can switch them together.
            _instruction = Wire(new GameObject("Instruction").AddComponent<InstructionManager>(),
                ("_interactionButtons", new[] { _next, _skip }), ("_pages", _pages));
        }

        private void BuildLoading()
        {
            _spinner = new GameObject("Spinner").AddComponent<RawImage>();
            Wire(new GameObject("Loading").AddComponent<LoadingManager>(), ("_rawImage", _spinner));
        }

        private void BuildMain()
        {
            // The new skybox has no _Exposure value, so exposure reads 0.00 until a script sets
            // it.
            RenderSettings.skybox = new Material { name = "Skybox" };
            _focused = new Material { name = "Focused" };
            var normal = new Material { name = "Normal" };

            // The head stays at the origin; look changes only its rotation, and gaze rays start
            // from it.
            _head = new GameObject("Head").transform;
            _arCamera = new GameObject("AR Camera").AddComponent<Camera>();
            _vrCamera = new GameObject("VR Camera").AddComponent<Camera>();
            _vrCamera.gameObject.SetActive(false);

            // Positions set the gaze directions from the origin: yaw 0 faces Forest at +z, 90
            // faces Ocean at +x, 180 faces Vr2Ar at −z, and 270 faces none. With a collider radius
            // of 0.5, a ray hits 2.5 units out.
            _buttons = new[]
            {
                MakeButton("Ar2Vr Forest", new Vector3(0f, 0f, 3f), ButtonInfo.Mode.Ar2Vr, new VideoClip("Forest", 5)),
                MakeButton("Ar2Vr Ocean", new Vector3(3f, 0f, 0f), ButtonInfo.Mode.Ar2Vr, new VideoClip("Ocean", 8)),
                MakeButton("Vr2Ar", new Vector3(0f, 0f, -3f), ButtonInfo.Mode.Vr2Ar, null)
            };
            // Inactive objects are skipped by ray casts, so Vr2Ar can't be gazed at until the
            // transition manager shows the VR-only objects.
            _buttons[2].gameObject.SetActive(false);

            var transitions = new GameObject("Transitions");
            _player = transitions.AddComponent<VideoPlayer>();
            _player.targetTexture = new RenderTexture();
            // The cameras and the per-mode object lists go to one transition manager, which
            // CardboardDebug and ButtonTrigger then share through their fields.
            var transitionManager = Wire(transitions.AddComponent<TransitionManager>(), ("_arCamera", _arCamera),
                ("_arOnlyObjects", new[] { _buttons[0].gameObject, _buttons[1].gameObject }), ("_vrCamera", _vrCamera),
                ("_vrOnlyObjects", new[] { _buttons[2].gameObject }), ("_player", _player));
            Wire(transitions.AddComponent<CardboardDebug>(), ("_transitionManager", transitionManager));
            Wire(_head.gameObject.AddComponent<ButtonTrigger>(), ("_cameraTransform", _head),
                ("_transitionManager", transitionManager));

            _follower = new GameObject("Follower").transform;
            // Nonzero pitch and roll at start let the state show which angles FollowRotation
            // overwrites.
            _follower.eulerAngles = new Vector3(10f, 0f, 5f);
            Wire(_follower.gameObject.AddComponent<FollowRotation>(), ("_sample", _head), ("_destination", _follower));

            // Every button shares the same normal and _focused instances, which the reference
            // match in MainState relies on.
            ButtonInfo MakeButton(string name, Vector3 position, ButtonInfo.Mode mode, VideoClip clip)
            {
                var button = new GameObject(name);
                button.transform.position = position;
                button.AddComponent<Collider>();
                var renderer = button.AddComponent<Renderer>();
                renderer.material = normal;
                var info = Wire(button.AddComponent<ButtonInfo>(), ("_focusedMaterial", _focused),
                    ("_nonFocusedMaterial", normal), ("_renderer", renderer));
                // Mode and clip are public properties, so they are set directly rather than
                // through Wire.
                info.TransitionMode = mode;
                info.Clip = clip;
                return info;
            }
        }
    }
}
