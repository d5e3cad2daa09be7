// Stand-in for the rest of the Unity engine that the plug-in and the stand-in game use: saved
// prefs, scenes, maths and 2D physics values. Not Unity: plain replacements for running here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        // The game version the stand-in game stands for; a host may set another.
        public static string version { get; set; } = "2.0.12";
    }

    // Kept in a file in the working folder, so saved values outlast the host.
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> _values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (File.Exists(FileName))
                        foreach (var line in File.ReadAllLines(FileName))
                        {
                            int split = line.IndexOf('=');
                            _values[line.Substring(0, split)] = line.Substring(split + 1);
                        }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue) =>
            Values.TryGetValue(key, out var text) ? int.Parse(text, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue) =>
            Values.TryGetValue(key, out var text) ? float.Parse(text, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", CultureInfo.InvariantCulture);

        public static void Save() => File.WriteAllLines(FileName, Values.Select(pair => pair.Key + "=" + pair.Value));

        public static void DeleteAll() => Values.Clear();
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);

        public static float Floor(float f) => (float)Math.Floor(f);
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector2(0f, 0f);

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
    }

    public struct PhysicsScene2D
    {
    }

    public static class Physics2D
    {
        public static PhysicsScene2D defaultPhysicsScene => new PhysicsScene2D();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public enum LoadSceneMode
    {
        Single,
    }

    public static class SceneManager
    {
        // What each scene holds; the stand-in game builds its scenes in code.
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Everything not kept by DontDestroyOnLoad goes with the old scene.
        public static void LoadScene(string sceneName)
        {
            foreach (var root in GameObject.roots.Where(root => !root.persistent).ToArray())
                Object.Destroy(root);
            if (Builders.TryGetValue(sceneName, out var build))
                build();
            sceneLoaded?.Invoke(new Scene(sceneName), LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }
}
