// Stand-in for the Unity engine core (UnityEngine): the object model, a frame loop of its own,
// coroutines, transforms, ray casts and the few engine services the scripts call. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using Vuforia;

namespace UnityEngine
{
    /// <summary>Runs the app: holds the build list of scenes, the live objects and the coroutines.</summary>
    public static class Player
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour Owner, IEnumerator Routine)> Coroutines =
            new List<(MonoBehaviour Owner, IEnumerator Routine)>();
        internal static AsyncOperation PendingLoad;

        private static (string Name, Action Build)[] _scenes;

        public static Scene ActiveScene { get; private set; }

        // A new run forgets the last one, so one process can run the app more than once.
        public static void Run(params (string Name, Action Build)[] scenes)
        {
            _scenes = scenes;
            Time.time = 0f;
            XRSettings.Reset();
            TrackerManager.Instance = new TrackerManager();
            VideoBackgroundManager.Instance = new VideoBackgroundManager();
            Load(0);
        }

        public static void Step(float deltaTime, KeyCode? pressedKey = null)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.PressedKey = pressedKey;

            if (PendingLoad is { allowSceneActivation: true } load)
            {
                load.IsDone = true;
                Load(load.SceneIndex);
            }

            var behaviours = Live<Behaviour>().Where(b => b.enabled).ToList();
            behaviours.ForEach(b => b.Begin());
            behaviours.ForEach(b => b.Tick());

            foreach (var coroutine in Coroutines.ToArray())
                if (coroutine.Routine.Current is not CustomYieldInstruction { keepWaiting: true } &&
                    !coroutine.Routine.MoveNext())
                    Coroutines.Remove(coroutine);

            XRSettings.EndFrame();
        }

        internal static int IndexOf(string sceneName) => Array.FindIndex(_scenes, s => s.Name == sceneName);

        internal static IEnumerable<T> Live<T>() =>
            Objects.Where(o => o.activeSelf).SelectMany(o => o.Components).OfType<T>().ToList();

        private static void Load(int index)
        {
            foreach (var gameObject in Objects)
            {
                gameObject.Destroyed = true;
                gameObject.Components.ForEach(c => c.Destroyed = true);
            }

            Objects.Clear();
            Coroutines.Clear();
            PendingLoad = null;
            ActiveScene = new Scene(index, _scenes[index].Name);
            _scenes[index].Build();
        }
    }

    /// <summary>Base of everything in a scene; false once its scene is unloaded.</summary>
    public class Object
    {
        internal bool Destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object o) => o is not null && !o.Destroyed;
    }

    /// <summary>An object in the active scene, holding its transform and components.</summary>
    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Player.Objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
    }

    /// <summary>A part attached to a game object.</summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>A component that can be enabled; the frame loop runs only enabled ones.</summary>
    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual void Begin()
        {
        }

        internal virtual void Tick()
        {
        }
    }

    /// <summary>A script: its own Start runs once, then its Update every frame.</summary>
    public class MonoBehaviour : Behaviour
    {
        private bool _started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                Player.Coroutines.Add((this, routine));
        }

        public void StopAllCoroutines() => Player.Coroutines.RemoveAll(c => c.Owner == this);

        internal override void Begin()
        {
            if (_started)
                return;

            _started = true;
            Call("Start");
        }

        internal override void Tick() => Call("Update");

        private void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    /// <summary>Marks a private field that the scene sets.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>Position and rotation in degrees, turned by yaw (y) and pitch (x) as Unity does.</summary>
    public class Transform : Component
    {
        private Vector3 _eulerAngles;

        public Vector3 position { get; set; }

        public Vector3 eulerAngles
        {
            get => _eulerAngles;
            set => _eulerAngles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        public Vector3 forward
        {
            get
            {
                var pitch = _eulerAngles.x * MathF.PI / 180f;
                var yaw = _eulerAngles.y * MathF.PI / 180f;
                return new Vector3(MathF.Sin(yaw) * MathF.Cos(pitch), -MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
            }
        }

        // Adding to the Euler angles is exact for the local z axis, the only one the scripts turn about.
        public void Rotate(Vector3 axis, float angle) =>
            eulerAngles = new Vector3(_eulerAngles.x + axis.x * angle, _eulerAngles.y + axis.y * angle,
                _eulerAngles.z + axis.z * angle);

        private static float Wrap(float degrees) => (degrees % 360f + 360f) % 360f;
    }

    /// <summary>The transform of a UI element.</summary>
    public class RectTransform : Transform
    {
    }

    /// <summary>A point or direction in space.</summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }

    /// <summary>A half-line from an origin along a unit direction.</summary>
    public record struct Ray(Vector3 origin, Vector3 direction);

    /// <summary>What a ray cast hit.</summary>
    public record struct RaycastHit(Collider collider);

    /// <summary>A sphere of radius 0.5 around its object's position.</summary>
    public class Collider : Component
    {
    }

    /// <summary>Ray casts against the colliders of active objects.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var nearest = maxDistance;

            foreach (var collider in Player.Live<Collider>())
            {
                var toCenter = collider.transform.position - ray.origin;
                var along = Vector3.Dot(toCenter, ray.direction);
                var offSquared = Vector3.Dot(toCenter, toCenter) - along * along;
                if (offSquared > 0.25f)
                    continue;

                var distance = along - MathF.Sqrt(0.25f - offSquared);
                if (distance < 0f || distance >= nearest)
                    continue;

                nearest = distance;
                hitInfo = new RaycastHit(collider);
            }

            return hitInfo.collider != null;
        }
    }

    /// <summary>Keys the scripts read.</summary>
    public enum KeyCode
    {
        Escape
    }

    /// <summary>The key pressed in this frame by the host.</summary>
    public static class Input
    {
        internal static KeyCode? PressedKey;

        public static bool GetKeyDown(KeyCode key) => PressedKey == key;
    }

    /// <summary>Frame time, advanced by the frame loop.</summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    /// <summary>Float helpers.</summary>
    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    /// <summary>Writes log messages to the console.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarningFormat(string format, params object[] args) =>
            Log("Warning: " + string.Format(format, args));
    }

    /// <summary>The app's folders, set by the host.</summary>
    public static class Application
    {
        public static string streamingAssetsPath { get; set; }

        public static string persistentDataPath { get; set; }
    }

    /// <summary>Screen orientations the scripts ask for.</summary>
    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    /// <summary>The screen's orientation.</summary>
    public static class Screen
    {
        public static ScreenOrientation orientation { get; set; }
    }

    /// <summary>A yield value that holds its coroutine while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>Holds a coroutine for a number of seconds of frame time.</summary>
    public class WaitForSeconds : CustomYieldInstruction
    {
        private readonly float _end;

        public WaitForSeconds(float seconds)
        {
            _end = Time.time + seconds;
        }

        public override bool keepWaiting => Time.time < _end;
    }

    /// <summary>Holds a coroutine until a condition holds, checked once a frame.</summary>
    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    /// <summary>Resumes a coroutine in the next frame.</summary>
    public class WaitForEndOfFrame
    {
    }

    /// <summary>A scene load that holds its coroutine until the scene is loaded.</summary>
    public class AsyncOperation : CustomYieldInstruction
    {
        internal int SceneIndex;
        internal bool IsDone;

        public bool allowSceneActivation { get; set; } = true;

        public override bool keepWaiting => !IsDone;
    }

    /// <summary>Reads the file at a path or file:// URI; error is set when it can't.</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            try
            {
                bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
            }
            catch (IOException e)
            {
                error = e.Message;
            }
        }

        public byte[] bytes { get; }

        public string error { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>A camera; the stand-in renders nothing.</summary>
    public class Camera : Behaviour
    {
    }

    /// <summary>Named float properties of a shader.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;

        public float GetFloat(string propertyName) => _floats.GetValueOrDefault(propertyName);
    }

    /// <summary>Draws its object with a material.</summary>
    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    /// <summary>A texture the video draws into; the stand-in holds no pixels.</summary>
    public class RenderTexture : Object
    {
        public void DiscardContents(bool discardColor, bool discardDepth)
        {
        }
    }

    /// <summary>The scene's skybox material.</summary>
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
