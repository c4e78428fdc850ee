// Stand-in for Unity's rendering, audio, animation and web parts (UnityEngine.Camera, AudioSource, AudioClip,
// Animator, Renderer, Material, RenderSettings, WWW ...): they keep what the game sets on them; nothing is drawn
// or heard. WWW makes a real HTTP GET.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float depth;

        public static Camera main => Host.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object
    {
        readonly float[] samples;

        /// <summary>Host-facing: a clip of these mono samples.</summary>
        public AudioClip(float[] samples) => this.samples = samples;

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length; i++) data[i] = samples[(offsetSamples + i) % samples.Length];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public int timeSamples;
        public bool isPlaying { get; private set; }

        /// <summary>Host-facing: how often Play was called.</summary>
        public int timesPlayed { get; private set; }

        public void Play()
        {
            isPlaying = true;
            timesPlayed++;
        }

        public void Stop() => isPlaying = false;
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        readonly Task<string> body;

        public WWW(string url) => body = Get(url);

        static async Task<string> Get(string url)
        {
            // A failed or timed-out request gives empty text here, the same as one still loading.
            // Unity's WWW reports the failure in its error string.
            try { return await http.GetStringAsync(url); }
            catch (System.Exception) { return ""; }
        }

        public bool isDone => body.IsCompleted;
        public string text => isDone ? body.Result : "";
    }
}
