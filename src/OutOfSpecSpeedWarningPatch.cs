using HarmonyLib;
using PeglinUI.SettingsMenu;

namespace PeglinMaxSpeed
{
	/// <summary>Replaces the speed warning with the framerate hint each time the options menu is enabled.</summary>
	[HarmonyPatch(typeof(OptionsMenu), "OnEnable")]
	internal static class HideSpeedWarningOnOpenPatch
	{
		/// <summary>
		/// Postfix runs after OnEnable finishes, so whatever that method shows on opening is replaced
		/// afterwards.
		/// </summary>
		private static void Postfix(OptionsMenu __instance)
		{
			SpeedWarning.Show(__instance);
		}
	}

	/// <summary>Replaces the speed warning with the framerate hint after the speedup amount is applied.</summary>
	[HarmonyPatch(typeof(OptionsMenu), "ApplySpeedupAmount")]
	internal static class HideSpeedWarningOnChangePatch
	{
		/// <summary>
		/// Applying a speed may show the warning again, so it is replaced after each apply.
		/// </summary>
		private static void Postfix(OptionsMenu __instance)
		{
			SpeedWarning.Show(__instance);
		}
	}
}
