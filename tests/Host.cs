using System;
using System.IO;
using PeglinMaxSpeed;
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
            if (_scene != null)
                UnityEngine.Object.Destroy(_scene);
            SceneManager.LoadScene("Empty");
            Time.timeScale = 1f;
            _scene = FirstScene.Load();
        }

        public void Dispose() => Console.SetOut(_console);
    }
}
