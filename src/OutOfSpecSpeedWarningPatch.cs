using HarmonyLib;
using PeglinUI.SettingsMenu;

namespace PeglinMaxSpeed
{
	/// <summary>Hides the speed warning each time the options menu is enabled.</summary>
	[HarmonyPatch(typeof(OptionsMenu), "OnEnable")]
	internal static class HideSpeedWarningOnOpenPatch
	{
		/// <summary>
		/// Postfix runs after OnEnable finishes, so whatever that method shows on opening is hidden
		/// again afterwards.
		/// </summary>
		private static void Postfix(OptionsMenu __instance)
		{
			SpeedWarning.Hide(__instance);
		}
	}

	/// <summary>Hides the speed warning after the speedup amount is applied.</summary>
	[HarmonyPatch(typeof(OptionsMenu), "ApplySpeedupAmount")]
	internal static class HideSpeedWarningOnChangePatch
	{
		/// <summary>
		/// Applying a speed may show the warning again, so it is hidden after each apply.
		/// </summary>
		private static void Postfix(OptionsMenu __instance)
		{
			SpeedWarning.Hide(__instance);
		}
	}
}
