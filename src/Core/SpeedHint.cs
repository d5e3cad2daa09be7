/*
 * Holds the fixed hint text that replaces the game's speedup warning when the options menu opens.
 */
namespace PeglinMaxSpeed.Core
{
    /// <summary>The wording of the speedup hint.</summary>
    public static class SpeedHint
    {
        /// <summary>
        /// Shown untranslated, because the warning's translation component is disabled before this
        /// text is set.
        /// </summary>
        public const string Line = "Speed is limited by your framerate: 6x needs 60 fps, 10x needs 100 fps, 15x needs 150 fps. Higher speeds can cause game slowdowns. For example, 10x will run at 6x if your device cannot handle the speed up amount.";
    }
}
