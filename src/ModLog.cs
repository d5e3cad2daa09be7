namespace PeglinMaxSpeed
{
    // Writes lines that only matter while investigating something (which speeds the game
    // was offered, what happened to a saved speed), so they can be switched off by the
    // EnableLogging setting without every call site checking it. Warnings are never
    // switched off.
    internal static class ModLog
    {
        public static void Info(string message)
        {
            // Null while the config is still being bound, so lines logged that early are kept.
            if (Plugin.EnableLogging == null || Plugin.EnableLogging.Value)
                Plugin.Log.LogInfo(message);
        }
    }
}
