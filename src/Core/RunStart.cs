namespace PeglinMaxSpeed.Core
{
    /// <summary>
    /// Decides when the remembered speedup should be put back when a run is entered.
    /// </summary>
    /// <remarks>
    ///     Kept in a namespace with no Peglin code in it, so the rule can be tested without the game
    ///     installed.
    /// </remarks>
    public static class RunStart
    {
        /// <param name="rememberSetting">Whether the player wants the speedup remembered.</param>
        /// <param name="isRunStartScene">Whether the scene just loaded starts a run.</param>
        /// <param name="alreadySpedUp">True when the game is already sped up, so the restore never
        /// overrides the current setting.</param>
        /// <param name="leftSpedUp">The remembered value, i.e. whether the player left the speedup
        /// on.</param>
        public static bool ShouldRestoreSpeedup(bool rememberSetting, bool isRunStartScene, bool alreadySpedUp, bool leftSpedUp)
        {
            // Every condition must hold; a remembered 'on' is skipped both outside the run-start
            // scene and when the game is already sped up.
            return rememberSetting && isRunStartScene && !alreadySpedUp && leftSpedUp;
        }
    }
}
