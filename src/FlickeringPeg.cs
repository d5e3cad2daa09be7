using System;
using System.Collections.Generic;
using System.Reflection;
using Battle.PegBehaviour;
using DG.Tweening;
using HarmonyLib;

namespace PeglinMaxSpeed
{
    // Moves the flickering peg's fade to physics updates and runs its Update once per
    // physics step as well.
    [HarmonyPatch(typeof(FlickeringPeg), "StartFlickerSequence")]
    internal static class FlickeringPegFadePatch
    {
        private static readonly Action<FlickeringPeg> GameUpdate = GameAccess.Method<FlickeringPeg>("Update");

        private static bool Prepare()
        {
            return GameUpdate != null;
        }

        private static void Postfix(FlickeringPeg __instance, Sequence ____fadeSeq)
        {
            if (!Plugin.FixPhysics.Value)
                return;

            // The sequence may not exist yet; the runner is attached either way.
            if (____fadeSeq != null)
                ____fadeSeq.SetUpdate(UpdateType.Fixed);

            // Attached only while the fix is on; once attached, the runner checks the setting
            // itself on every step.
            FixedStepRunner.Attach(__instance, () => GameUpdate(__instance));
        }
    }

    // The delay before the flicker sequence starts, counted in physics steps.
    [HarmonyPatch]
    internal static class FlickeringPegStartDelayPatch
    {
        private static MethodBase TargetMethod()
        {
            // A coroutine's body lives in its MoveNext, so that is what gets patched.
            return AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(FlickeringPeg), "DelayStartSeq"));
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            return WaitTranspiler.ReplaceWaitForSeconds(instructions, original);
        }
    }
}
