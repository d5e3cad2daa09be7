using HarmonyLib;
using I2.Loc;
using PeglinMaxSpeed.Core;
using PeglinUI.SettingsMenu;
using TMPro;
using UnityEngine;

namespace PeglinMaxSpeed
{
    /// <summary>
    /// Reuses the game's built-in speedup warning to explain the framerate limit.
    /// </summary>
    /// <remarks>
    ///     The warning's own text is replaced: translation off, text changed, and the card shown.
    ///     This only happens when both the physics fix and the warning replacement are enabled.
    /// </remarks>
    internal static class SpeedWarning
    {
        /// <summary>
        /// Runs on every menu open and after every speedup change, so each step must be safe to
        /// repeat.
        /// </summary>
        internal static void Show(OptionsMenu menu)
        {
            GameObject warning = menu.SpeedupWarning;
            if (warning == null) return;

            // With either setting off, the game's own warning is left exactly as the game set it.
            if (!Plugin.FixPhysics.Value || !Plugin.HideSpeedWarning.Value) return;

            // Inactive children are searched too, because the warning card may be hidden when this
            // runs.
            TMP_Text label = warning.GetComponentInChildren<TMP_Text>(true);
            if (label == null)
            {
                // The framerate hint cannot be shown without a text component, and the original
                // warning is not wanted either, so the card is hidden.
                Plugin.Log.LogWarning("The speedup warning has no text to reuse; it was hidden instead.");
                warning.SetActive(false);
                return;
            }

            // Disabled first, so the change below isn't undone when the card re-reads its string.
            Localize localize = label.GetComponentInParent<Localize>();
            // Stays disabled afterwards; the game's translated warning text does not come back
            // while this menu object exists.
            if (localize != null) localize.enabled = false;

            label.text = SpeedHint.Line;
            // The hint is longer than the original warning, so it wraps.
            label.enableWordWrapping = true;

            // The game may have hidden the card for a speed it does not warn about; the hint
            // applies at every speed.
            if (!warning.activeSelf) warning.SetActive(true);
        }
    }

    /// <summary>Shows the speedup hint and orders the speedup options whenever the menu opens.</summary>
    [HarmonyPatch(typeof(OptionsMenu), "OnEnable")]
    internal static class ShowSpeedHintOnOpenPatch
    {
        /// <summary>
        /// The hint comes before the reorder, so a failure to move the rows never keeps the hint
        /// from showing.
        /// </summary>
        private static void Postfix(OptionsMenu __instance)
        {
            SpeedWarning.Show(__instance);
            SpeedOptionsLayout.MoveControlsBelowAmount(__instance);
        }
    }

    // Shown again after the speedup amount is applied, since the game updates the warning then.
    [HarmonyPatch(typeof(OptionsMenu), "ApplySpeedupAmount")]
    internal static class ShowSpeedHintOnChangePatch
    {
        /// <summary>
        /// Without this, the game's own update would bring back or hide its warning until the menu
        /// reopened.
        /// </summary>
        private static void Postfix(OptionsMenu __instance) => SpeedWarning.Show(__instance);
    }
}
