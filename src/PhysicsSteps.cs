using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using PeglinMaxSpeed.Core;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // Helpers for running game logic once per physics step, so that movement driven
    // by frame rate doesn't get a different number of updates from physics at high speeds.
    internal static class PhysicsSteps
    {
        // A wait of the given game seconds; while the fix is on it is counted in physics
        // steps rather than in frame time.
        public static object WaitSeconds(float seconds)
        {
            if (!Plugin.FixPhysics.Value)
                return new WaitForSeconds(seconds);

            // At a 0.02s step, 0.5s becomes 25 waits for a physics step, however many frames those
            // take.
            return WaitSteps(PhysicsTiming.StepsFor(seconds, Time.fixedDeltaTime));
        }

        private static IEnumerator WaitSteps(int steps)
        {
            for (int i = 0; i < steps; ++i)
                yield return new WaitForFixedUpdate();
        }

        // One step to wait, for code that has to start from a frame update and only needs
        // its next step to tick along with physics.
        // null only while the game's time is stopped, when that code runs every frame instead.
        public static object NextStep()
        {
            // With time stopped no physics steps run, so waiting for one would stall the coroutine
            // until time resumes.
            if (!Plugin.FixPhysics.Value || Time.timeScale <= 0f)
                return null;

            return new WaitForFixedUpdate();
        }
    }

    // Runs one of the game's own Update methods once per physics step through a MonoBehaviour
    // of its own. The component is added to the game's object the first time and it
    // outlives any number of enables and disables after that.
    internal class FixedStepRunner : MonoBehaviour
    {
        private Component _owner;
        private Action _step;

        internal static void Attach(Component owner, Action step)
        {
            // Only a runner already tied to this same component counts, so another behaviour on
            // the object can have its own runner.
            bool alreadyAttached = false;
            foreach (var runner in owner.GetComponents<FixedStepRunner>())
            {
                if (runner._owner == owner)
                {
                    alreadyAttached = true;
                    break;
                }
            }

            if (alreadyAttached)
                return;

            FixedStepRunner runnerComponent = owner.gameObject.AddComponent<FixedStepRunner>();
            runnerComponent._owner = owner;
            runnerComponent._step = step;
        }

        private void FixedUpdate()
        {
            // Skips while the owner is disabled or destroyed, since the runner outlives disables
            // and stays on the object.
            if (!Plugin.FixPhysics.Value || _owner == null || !((Behaviour)_owner).enabled)
                return;

            _step();
        }
    }

    // Rewrites the waits inside a game coroutine into waits counted in physics steps.
    internal static class WaitTranspiler
    {
        private static readonly ConstructorInfo WaitForSecondsCtor =
            AccessTools.Constructor(typeof(WaitForSeconds), new[] { typeof(float) });

        // `yield return new WaitForSeconds(x)` becomes a wait of x game seconds, counted
        // in physics steps (see PhysicsSteps.WaitSeconds).
        internal static IEnumerable<CodeInstruction> ReplaceWaitForSeconds(
            IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            int replaced = 0;
            foreach (var instruction in instructions)
            {
                // Only the constructor taking one float is matched; other waits are left alone.
                if (instruction.Is(OpCodes.Newobj, WaitForSecondsCtor))
                {
                    // The seconds already on the stack become the argument of the call.
                    instruction.opcode = OpCodes.Call;
                    instruction.operand = AccessTools.Method(typeof(PhysicsSteps), nameof(PhysicsSteps.WaitSeconds));
                    ++replaced;
                }

                yield return instruction;
            }

            if (replaced == 0)
                Plugin.Log.LogWarning($"No timed wait found in {original.DeclaringType?.Name}; " +
                                      $"that fix isn't applied on this game version.");
        }

        // Replaces the coroutine's first frame wait (`yield return null`) with
        // PhysicsSteps.NextStep(), so the code after it runs after a physics step.
        internal static IEnumerable<CodeInstruction> ReplaceFirstFrameWait(
            IEnumerable<CodeInstruction> instructions, MethodBase original)
        {
            // Materialised into a list so the pair test can look one instruction ahead and return
            // early.
            var code = new List<CodeInstruction>(instructions);

            // The first |null| stored into the coroutine's current value.
            for (int i = 0; i < code.Count - 1; ++i)
            {
                // In a compiled iterator, `yield return null` loads null and stores it into the
                // current-value field; that pair is matched.
                if (code[i].opcode == OpCodes.Ldnull &&
                    code[i + 1].opcode == OpCodes.Stfld &&
                    (code[i + 1].operand as FieldInfo)?.Name.Contains("current") == true)
                {
                    // Labels move onto the new call so jumps that targeted the old null load still
                    // land here.
                    code[i] = new CodeInstruction(
                        OpCodes.Call,
                        AccessTools.Method(typeof(PhysicsSteps), nameof(PhysicsSteps.NextStep))).MoveLabelsFrom(code[i]);
                    return code;
                }
            }

            Plugin.Log.LogWarning($"No frame wait found in {original.DeclaringType?.Name}; " +
                                  $"that fix isn't applied on this game version.");
            return code;
        }
    }
}
