/*
 * Loads the mod: Awake keeps the logger, warns when the running game version differs from the
 * supported one, binds the settings, and turns the Speeds setting into the menu list and the key
 * cycle. It then applies each Harmony patch class in the assembly and adds the frame-rate watcher.
 * The settings and lists are static fields that the patch classes and helpers read at each use.
 * Log is assigned first because the version check, the GameAccess lookups and the patch Prepare
 * methods all write warnings through it.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using PeglinMaxSpeed.Core;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // Speeds up Peglin past 3x safely by making the game's per-step logic run once per
    // physics step instead of once per frame, so movement doesn't depend on frame rate.
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also names the Harmony instance in ApplyPatches, which owns all of this mod's patches.
        /// </summary>
        public const string Guid = "PeglinMaxSpeed";
        public const string Name = "PeglinMaxSpeed";
        public const string Version = "1.2.0";

        // The Peglin version the mod was built and tested against; other versions may
        // have changed the members it patches, which the patches handle by staying off.
        public const string SupportedGameVersion = "2.0.12";

        /// <summary>
        /// Null until the first line of Awake runs.
        /// </summary>
        internal static ManualLogSource Log;
        internal static ConfigEntry<bool> FixPhysics;
        internal static ConfigEntry<string> SpeedsSetting;
        private void CheckGameVersion()
        {
            // Compared as an exact string, so any other version, even a later patch release, gets
            // the warning.
            string gameVersion = Application.version;
            if (gameVersion == SupportedGameVersion)
                return;

            Log.LogWarning($"PeglinMaxSpeed {Version} was built for Peglin v{SupportedGameVersion}, " +
                           $"but this is Peglin v{gameVersion}. The fixes and extra speeds may not " +
                           $"work correctly until the mod is updated for this game version.");
        }

        internal static ConfigEntry<bool> HideSpeedWarning;
        internal static ConfigEntry<bool> CycleSpeeds;
        internal static ConfigEntry<bool> RememberSpeedup;
        internal static ConfigEntry<bool> EnableLogging;
        /// <summary>
        /// Starts empty and is replaced in Awake; SetSpeedOptionsPatch hands it to
        /// SpeedOptions.Choose when the options menu opens.
        /// </summary>
        internal static List<float> Speeds = new List<float>();

        private void Awake()
        {
            Log = Logger;
            CheckGameVersion();

            // Entries are bound before ApplyPatches, since patch bodies read their Value without a
            // null check; only ModLog copes with EnableLogging being null.
            FixPhysics = Config.Bind(
                "General", "FixPhysics", true,
                "Fix the collision bugs the game warns about when sped up to 3x or faster. Has no visible effect at 1x.");
            SpeedsSetting = Config.Bind(
                "General", "Speeds", SpeedOptions.DefaultSpeeds,
                $"Comma-separated speeds offered in Options > Speedup Amount and by the speedup key, in place of the game's own (1.5, 2, 3). 1x (speedup off) is always available. Up to {SpeedOptions.Format(SpeedOptions.MaxSpeed)}x. " +
                "A speed runs at full speed only while your framerate allows it (about 0.1 x fps: 60 fps reaches 6x, 100 fps 10x, 150 fps 15x); above that the game plays at the speed your framerate allows and logs it. Leave empty to keep the game's own speeds.");
            HideSpeedWarning = Config.Bind(
                "General", "HideSpeedWarning", true,
                "Replace the game's \"3x speed may cause bugs with physics collisions\" warning, which the fix makes untrue, with the line explaining that speed is limited by the framerate. Only while FixPhysics is on.");
            CycleSpeeds = Config.Bind(
                "General", "CycleSpeeds", true,
                $"Each press of the speedup key (or the speed button) moves to the next speed: 1x, then every speed in the options menu, then back to 1x. Only when Speedup Controls is set to toggle; when it's set to hold, the key works as normal.");
            RememberSpeedup = Config.Bind(
                "General", "RememberSpeedup", true,
                "Start each run (new or continued) sped up if you were sped up when you left, even after restarting the game. Peglin means to do this but always starts at 1x.");
            EnableLogging = Config.Bind(
                "General", "EnableLogging", true,
                $"Write details (speed options, saved speed changes) to BepInEx/LogOutput.log. Warnings and errors are always logged.");

            (List<float> speeds, float[] cycle, bool unusable) = SpeedOptions.Resolve(SpeedsSetting.Value);
            // Both lists are set before any patch is applied, so SnapSavedSpeedPatch and the key
            // cycle see the configured speeds from their first call.
            Speeds = speeds;
            SpeedCycle.Speeds = cycle;
            // Set when the setting yields no speed above 1 and within MaxSpeed.
            if (unusable)
                Log.LogWarning($"Speeds \"{SpeedsSetting.Value}\" has no usable speeds (each must be " +
                               $"above 1 and at most {SpeedOptions.Format(SpeedOptions.MaxSpeed)}); using the game's own speeds.");

            (int count, int skipped) = ApplyPatches();
            // The speed one frame can reach follows from the max frame time; SpeedCeilingWatch
            // reads Time.maximumDeltaTime the same way.
            ModLog.Info($"Physics step {Time.fixedDeltaTime}s, max frame time {Time.maximumDeltaTime}s.");

            // Lives on the plugin's own object, so it runs for as long as the plugin does.
            gameObject.AddComponent<SpeedCeilingWatch>();

            // count + skipped is the number of Harmony-attributed classes: 18 applied and 2
            // skipped reports "2 of 20".
            Log.LogInfo(skipped == 0
                ? $"{Name} {Version} loaded ({count} patches applied)."
                : $"{Name} {Version} loaded, but {skipped} of {count + skipped} patches weren't applied; see the warnings above.");
        }

        // Every class carrying Harmony attributes is a patch, so a new patch only needs to
        // be added to the file and its body. One class that doesn't match this build (its
        // method, variable or pattern is gone) doesn't keep the rest from loading.
        private (int applied, int skipped) ApplyPatches()
        {
            var harmony = new Harmony(Guid);
            int applied = 0;
            int skipped = 0;
            foreach (var type in AccessTools.GetTypesFromAssembly(typeof(Plugin).Assembly))
            {
                // Matches any attribute derived from HarmonyAttribute, such as HarmonyPatch;
                // helpers like GameAccess and PhysicsSteps carry none and are passed over.
                if (!type.IsDefined(typeof(HarmonyAttribute), true))
                    continue;

                try
                {
                    // An empty result means nothing was patched, as when Prepare returns false
                    // because a game member wasn't found.
                    if (harmony.CreateClassProcessor(type).Patch().Count > 0)
                        ++applied;
                    else
                    {
                        ++skipped;
                        Log.LogWarning($"Skipped {type.Name}, so that part of the mod is off.");
                    }
                }
                catch (System.Exception error)
                {
                    // One failing class, from TargetMethod, a transpiler or the patch, is counted
                    // and the loop goes on; GetBaseException unwraps reflection wrappers to the
                    // underlying message.
                    ++skipped;
                    Log.LogWarning($"Couldn't apply {type.Name}, so that part of the mod is off: " +
                                   $"{error.GetBaseException().Message}");
                }
            }

            return (applied, skipped);
        }
    }
}
