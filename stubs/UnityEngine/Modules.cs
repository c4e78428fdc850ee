// Stand-in for Unity's modules that the scripts name: UnityEngine.SceneManagement (scenes the host registers by
// name and builds in code), UnityEngine.Animations (ParentConstraint keeps its sources and offsets),
// UnityEngine.Events and UnityEngine.UI (a Button whose onClick the scene wires).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public bool isLoaded => SceneManager.loaded.Contains(name);
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        internal static string building = "";

        /// <summary>Host-facing: what loading the scene of this name builds.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            building = "";
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Builds the scene, and in Single mode destroys the roots not kept across loads, all
        /// within the call. Unity's LoadScene takes effect on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded");
                return;
            }
            var previous = building;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in Roots(o => !o.dontDestroy)) Object.Destroy(root);
                loaded.Clear();
                previous = sceneName;
            }
            loaded.Add(building = sceneName);
            try { build(); }
            finally { building = previous; }
        }

        public static bool UnloadScene(string sceneName)
        {
            if (!loaded.Remove(sceneName)) return false;
            foreach (var root in Roots(o => o.scene == sceneName)) Object.Destroy(root);
            return true;
        }

        public static Scene GetSceneByName(string name) => new Scene { name = name };

        static List<GameObject> Roots(Func<GameObject, bool> which) => Host.objects.Where(o => o.transform.parent == null && which(o)).ToList();
    }
}

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform;
        public float weight;
    }

    /// <summary>
    /// Only stores sources and offsets and never moves its own transform, whereas Unity's
    /// ParentConstraint drives it from its weighted sources while active.
    /// </summary>
    public class ParentConstraint : Behaviour
    {
        readonly List<(ConstraintSource source, Vector3 translation, Vector3 rotation)> sources = new List<(ConstraintSource, Vector3, Vector3)>();

        public int AddSource(ConstraintSource source)
        {
            sources.Add((source, Vector3.zero, Vector3.zero));
            return sources.Count - 1;
        }

        public void SetTranslationOffset(int index, Vector3 value) => sources[index] = (sources[index].source, value, sources[index].rotation);
        public void SetRotationOffset(int index, Vector3 value) => sources[index] = (sources[index].source, sources[index].translation, value);
        public ConstraintSource GetSource(int index) => sources[index].source;
        public Vector3 GetTranslationOffset(int index) => sources[index].translation;
        public Vector3 GetRotationOffset(int index) => sources[index].rotation;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
