using HarmonyLib;
using PeglinMaxSpeed.Core;
using Rewired;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // One step of the speedup key with a speed list longer than the game's: in place of
    // toggling on to the setting's Amount, each press moves to the next speed, with 1x between
    // the two ends.
    internal static class SpeedCycle
    {
        // Rewired's id for the Speedup action.
        internal const int SpeedupAction = 24;

        private const string SpeedupLevelKey = "SpeedupLevel";

        // The game's speeds by default; replaced with the setting's speeds.
        internal static float[] Speeds = SpeedOptions.GameSpeeds;

        // On only while the setting is on and the game's speedup controls are set to toggle.
        internal static bool Active =>
            Plugin.CycleSpeeds.Value && SettingsManager.Instance != null && SettingsManager.Instance.SpeedupToggle;

        internal static void Step(TimescaleManager manager)
        {
            var settings = SettingsManager.Instance;
            float next = SpeedOptions.NextInCycle(Speeds, manager.isSpedUp, settings.SpeedupLevel);
            // Reaching 1x switches speedup off and leaves the saved level at the last speed.
            if (next == SpeedOptions.NormalSpeed)
            {
                Time.timeScale = 1f;
                manager.isSpedUp = false;
                return;
            }

            settings.SpeedupLevel = next;
            if (LastSpeedupLevel != null)
                LastSpeedupLevel(settings) = next;
            // Saved right away so the chosen speed survives a restart without leaving the options
            // menu.
            PlayerPrefs.SetFloat(SpeedupLevelKey, next);
            PlayerPrefs.Save();
            // Tells the options menu and other listeners that the level changed.
            SettingsManager.OnSettingsChangedEvent?.Invoke();
            Time.timeScale = next;
            manager.isSpedUp = true;
        }

        // The game's record of the last saved level, kept in step with the new one.
        private static readonly AccessTools.FieldRef<SettingsManager, float> LastSpeedupLevel =
            GameAccess.Field<SettingsManager, float>("_lastSpeedupLevel");
    }

    // Replaces the game's speedup key handling while cycling is on.
    [HarmonyPatch(typeof(TimescaleManager), "Update")]
    internal static class CycleOnSpeedupKeyPatch
    {
        private static bool Prefix(TimescaleManager __instance, Player ____player, bool ____speedupToggleBlocked)
        {
            if (!SpeedCycle.Active)
                return true;

            // Mirrors the game's guards: no step while toggling is blocked, the game is paused, or
            // there is no player.
            if (!____speedupToggleBlocked && !PauseMenu.Paused && ____player != null &&
                ____player.GetButtonDown(SpeedCycle.SpeedupAction))
            {
                SpeedCycle.Step(__instance);
            }

            // Skipping the game's Update keeps it from also toggling speedup on the same press.
            return false;
        }
    }

    [HarmonyPatch(typeof(PeglinUI.SpeedupIndicator), "ToggleSpeedup")]
    internal static class CycleOnSpeedButtonPatch
    {
        // Off when the game's field is missing.
        private static bool Prepare()
        {
            return ToggleBlocked != null;
        }

        private static bool Prefix()
        {
            var manager = TimescaleManager.Instance;
            if (!SpeedCycle.Active || manager == null)
                return true;

            // Returns false even when blocked, so the game's toggle never runs alongside cycling.
            if (!ToggleBlocked(manager) && !PauseMenu.Paused)
                SpeedCycle.Step(manager);
            return false;
        }

        private static readonly AccessTools.FieldRef<TimescaleManager, bool> ToggleBlocked =
            GameAccess.Field<TimescaleManager, bool>("_speedupToggleBlocked");
    }
}
