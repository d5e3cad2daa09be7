using System;
using System.Collections.Generic;
using HarmonyLib;

namespace PeglinMaxSpeed
{
    // Runs the long peg's Update once per physics step instead of once per frame.
    [HarmonyPatch(typeof(LongPeg), "OnEnable")]
    internal static class LongPegTimerPatch
    {
        // True while the game's Update is being run from the physics step.
        internal static bool Stepping;

        private static readonly Action<LongPeg> GameUpdate = GameAccess.Method<LongPeg>("Update");

        // The pegs whose Update runs on physics steps.
        internal static readonly HashSet<LongPeg> OnPhysicsStep = new HashSet<LongPeg>();

        private static bool Prepare()
        {
            return GameUpdate != null;
        }

        private static void Postfix(LongPeg __instance)
        {
            // Destroyed pegs compare equal to null in Unity and are dropped so the set doesn't
            // grow across scenes.
            OnPhysicsStep.RemoveWhere(peg => peg == null);
            OnPhysicsStep.Add(__instance);
            // Attach does nothing on later enables, so the first lambda, capturing this same peg,
            // is the one that runs.
            FixedStepRunner.Attach(__instance, () =>
            {
                Stepping = true;
                try
                {
                    GameUpdate(__instance);
                }
                finally
                {
                    // Reset in finally so an exception in the game's Update can't leave frame
                    // updates skipped for every peg.
                    Stepping = false;
                }
            });
        }
    }

    // Skips the frame-driven Update of a peg that is run on physics steps.
    [HarmonyPatch(typeof(LongPeg), "Update")]
    internal static class LongPegSkipFrameTimerPatch
    {
        private static bool Prefix(LongPeg __instance)
        {
            // Runs the game's Update when the fix is off, when the call comes from the physics
            // step, or for pegs not yet on physics steps.
            return !Plugin.FixPhysics.Value || LongPegTimerPatch.Stepping ||
                   !LongPegTimerPatch.OnPhysicsStep.Contains(__instance);
        }
    }
}
