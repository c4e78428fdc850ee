// Stand-in for Unity's input (UnityEngine.Input, KeyCode): keys the host holds, axes as Unity's default input
// settings map them, mouse axes the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Space, A, D, S, W, LeftShift }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Host-facing: the key is held from the next frame on.</summary>
        public static void Hold(KeyCode key) => held.TryAdd(key, Time.frameCount + 1);
        /// <summary>Host-facing: the key is let go.</summary>
        public static void Release(KeyCode key) => held.Remove(key);
        /// <summary>Host-facing: a mouse axis' value from now on.</summary>
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void Reset()
        {
            held.Clear();
            axes.Clear();
        }

        public static bool GetKey(KeyCode key) => held.ContainsKey(key);
        public static bool GetKey(string name) => System.Enum.TryParse(name, true, out KeyCode key) && GetKey(key);
        public static bool GetKeyDown(KeyCode key) => held.TryGetValue(key, out int frame) && frame == Time.frameCount;
        public static bool GetKeyDown(string name) => System.Enum.TryParse(name, true, out KeyCode key) && GetKeyDown(key);
        public static bool GetButton(string buttonName) => buttonName == "Jump" && GetKey(KeyCode.Space);

        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Pair(KeyCode.A, KeyCode.D),
            "Vertical" => Pair(KeyCode.S, KeyCode.W),
            _ => axes.GetValueOrDefault(axisName),
        };

        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        static float Pair(KeyCode negative, KeyCode positive) => (GetKey(positive) ? 1 : 0) - (GetKey(negative) ? 1 : 0);
    }
}
