using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeglinMaxSpeed;
using PeglinUI.SettingsMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeglinMaxSpeed.Tests
{
    // Loads the plug-in once per run as the host does (a second load would patch everything
    // twice), and gives each test a fresh first scene, cleared prefs, default settings and
    // its own log.
    public abstract class GameTest : IDisposable
    {
        protected static readonly string LoadLog;
        private static GameObject _scene;
        private readonly TextWriter _console = Console.Out;
        protected readonly StringWriter Log = new StringWriter();

        static GameTest()
        {
            var output = new StringWriter();
            Console.SetOut(output);
            var loader = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(loader);
            loader.AddComponent<Plugin>();
            LoadLog = output.ToString();
        }

        protected GameTest()
        {
            Console.SetOut(Log);
            PlayerPrefs.DeleteAll();
            Plugin.FixPhysics.Value = Plugin.HideSpeedWarning.Value = Plugin.CycleSpeeds.Value = true;
            Plugin.RememberSpeedup.Value = Plugin.EnableLogging.Value = true;
            SceneManager.LoadScene("Empty");
            Time.timeScale = 1f;
            LoadFirstScene();
        }

        public void Dispose() => Console.SetOut(_console);

        protected static OptionsMenu Menu => _scene.GetComponentInChildren<OptionsMenu>(true);

        // As a game start does: the first scene anew, reading what was saved.
        protected static void LoadFirstScene()
        {
            if (_scene != null)
                UnityEngine.Object.Destroy(_scene);
            _scene = FirstScene.Load();
        }

        protected static void OpenMenu()
        {
            Menu.gameObject.SetActive(false);
            Menu.gameObject.SetActive(true);
        }

        protected static void Frames(int count, float seconds)
        {
            for (int i = 0; i < count; ++i)
                PlayerLoop.Frame(seconds);
        }

        protected static void PressKey()
        {
            Rewired.ReInput.GetPlayer(0).Press(24);
            Frames(1, 0.02f);
        }

        protected int Count(string text) => Log.ToString().Split(text).Length - 1;

        // What read gives at each physics step, after the game's FixedUpdates and before the
        // step's waits resume.
        protected static List<T> EachStep<T>(Func<T> read, int frames, float seconds)
        {
            var probe = new GameObject("Probe").AddComponent<Probe>();
            var seen = new List<T>();
            probe.Step = () => seen.Add(read());
            Frames(frames, seconds);
            return seen;
        }

        private class Probe : MonoBehaviour
        {
            internal Action Step;

            private void FixedUpdate() => Step();
        }
    }
}
