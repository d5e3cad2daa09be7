using System.Linq;
using HarmonyLib;
using PeglinMaxSpeed.Core;
using PeglinUI.SettingsMenu;
using PeglinUI.SettingsMenu.Options;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PeglinMaxSpeed
{
    /// <summary>The PlayerPrefs key and run-start scene shared between the save and restore patches.</summary>
    internal static class SpeedMemory
    {
        /// <summary>
        /// Renaming this key drops every player's saved value, because the old key is no longer
        /// read.
        /// </summary>
        internal const string SpedUpKey = "PeglinMaxSpeed.SpedUp";

        /// <summary>The scene a run loads from the main menu.</summary>
        internal const string RunStartScene = "PostMainMenu";

        /// <summary>Set while the game's scene-load handler is running.</summary>
        internal static bool HandlingSceneLoad;
    }

    // Saves whether the player is sped up each time the game changes it, so the next run
    // can start sped up again.
    [HarmonyPatch(typeof(TimescaleManager), nameof(TimescaleManager.isSpedUp), MethodType.Setter)]
    internal static class RememberSpeedupStatePatch
    {
        private static void Postfix(TimescaleManager __instance, bool value)
        {
            // Changes made while a scene is being loaded, and by other instances, aren't saved.
            if (SpeedMemory.HandlingSceneLoad || __instance != TimescaleManager.Instance)
                return;

            // Stored under the mod's own key, apart from the game's settings.
            PlayerPrefs.SetInt(SpeedMemory.SpedUpKey, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    // Speeds the game back up when a run starts, if the player was sped up when they left.
    [HarmonyPatch(typeof(TimescaleManager), "HandleSceneLoaded")]
    internal static class RestoreSpeedupOnRunStartPatch
    {
        private static void Prefix()
        {
            // Set before the game's handler so the setter patch ignores its resets.
            SpeedMemory.HandlingSceneLoad = true;
        }

        private static void Postfix(TimescaleManager __instance, Scene scene)
        {
            if (__instance != TimescaleManager.Instance || SettingsManager.Instance == null)
                return;

            if (!RunStart.ShouldRestoreSpeedup(Plugin.RememberSpeedup.Value, scene.name == SpeedMemory.RunStartScene,
                    __instance.isSpedUp, PlayerPrefs.GetInt(SpeedMemory.SpedUpKey, 0) == 1))
            {
                return;
            }

            // Restores the level from the settings, which SnapSavedSpeedPatch has already moved
            // onto an offered speed.
            Time.timeScale = SettingsManager.Instance.SpeedupLevel;
            __instance.isSpedUp = true;
            ModLog.Info($"Starting the run at {SpeedOptions.Format(SettingsManager.Instance.SpeedupLevel)}x, the speed you left at.");
        }

        private static void Finalizer()
        {
            // A finalizer runs even when the handler throws, so the flag can't stay stuck on.
            SpeedMemory.HandlingSceneLoad = false;
        }
    }

    // Offers the configured speeds in the options menu's Speedup Amount, labelled after the
    // menu's last entry.
    [HarmonyPatch(typeof(OptionsMenu), "OnEnable")]
    internal static class SetSpeedOptionsPatch
    {
        private static void Prefix(OptionsMenu __instance)
        {
            var option = __instance.SpeedupAmountOption;
            // Labels and values are matched by index, so any other layout is left untouched.
            if (option == null || option.FloatValues == null || option.textItems == null ||
                option.FloatValues.Length == 0 || option.FloatValues.Length != option.textItems.Length)
            {
                Plugin.Log.LogWarning("The speed option in the options menu isn't laid out as expected; " +
                                      "its speeds weren't changed.");
                return;
            }

            // The last entry serves as a pattern so new labels match the menu's own wording and
            // language.
            int templateIndex = option.FloatValues.Length - 1;
            var template = option.textItems[templateIndex];
            string templateText = template.isTranslatable
                ? I2.Loc.LocalizationManager.GetTranslation(template.item)
                : template.item;
            float templateValue = option.FloatValues[templateIndex];
            var previousValues = option.FloatValues;
            (float[] values, var items) = SpeedOptions.Choose(
                option.FloatValues, option.textItems, Plugin.Speeds,
                speed => new CarouselTextItem
                {
                    item = SpeedOptions.Label(templateText, templateValue, speed), isTranslatable = false,
                });
            option.FloatValues = values;
            option.textItems = items;
            // Logged only when the list changed, not on every opening of the menu.
            if (!values.SequenceEqual(previousValues))
                ModLog.Info("Speed options: " + string.Join(", ", values.Select(SpeedOptions.Format)) + ".");
        }
    }

    // Moves a saved speed that isn't one of the offered speeds to one that is.
    [HarmonyPatch(typeof(SettingsManager), "Awake")]
    internal static class SnapSavedSpeedPatch
    {
        private static void Postfix(SettingsManager __instance)
        {
            float saved = __instance.SpeedupLevel;
            // Null means the saved speed is already offered and nothing changes.
            float? snapped = SpeedOptions.SnapSaved(SpeedCycle.Speeds, saved);
            if (SettingsManager.Instance != __instance || snapped == null)
                return;

            __instance.SpeedupLevel = snapped.Value;
            ModLog.Info($"Saved speed {SpeedOptions.Format(saved)}x isn't an option; using {SpeedOptions.Format(snapped.Value)}x. " +
                        $"The game saves that as the new Speedup Amount.");
        }
    }
}
