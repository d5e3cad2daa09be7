using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace PeglinMaxSpeed
{
    // The wait before a popped slime peg's colliders come back, counted in physics steps.
    [HarmonyPatch]
    internal static class SlimeOnlyPegColliderWaitPatch
    {
        private static MethodBase TargetMethod()
        {
            // The coroutine body is its compiler-made MoveNext.
            return AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(SlimeOnlyPeg), "WaitAndEnablePoppedColliders"));
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            return WaitTranspiler.ReplaceWaitForSeconds(instructions, original);
        }
    }

    // The bomb's setup continues after a physics step instead of after a frame.
    [HarmonyPatch]
    internal static class BombSetupWaitPatch
    {
        private static MethodBase TargetMethod()
        {
            // Bomb.Start is a coroutine, so its body is in MoveNext.
            return AccessTools.EnumeratorMoveNext(AccessTools.Method(typeof(Bomb), "Start"));
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            return WaitTranspiler.ReplaceFirstFrameWait(instructions, original);
        }
    }
}
