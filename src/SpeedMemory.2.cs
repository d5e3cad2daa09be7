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
}
