using HarmonyLib;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // Caps the orb's speed once per physics step (PachinkoBall.FixedUpdate), so a strong
    // hit can't send it through a peg.
    [HarmonyPatch(typeof(PachinkoBall), "FixedUpdate")]
    internal static class CapOrbSpeedEachStep
    {
        private const float MaxOrbSpeed = 50f;

        private static void Postfix(PachinkoBall __instance, Rigidbody2D ____rigid)
        {
            // Dummy orbs and orbs with no rigidbody are skipped.
            if (!Plugin.FixPhysics.Value || __instance.IsDummy || ____rigid == null)
                return;
            // Only in this one state of the orb.
            if (__instance.CurrentState != PachinkoBall.FireballState.FastPath)
                return;

            float speed = ____rigid.velocity.magnitude;
            // Direction is kept; only the length is cut to 50, so a speed of 80 becomes 50 along
            // the same line.
            if (speed > MaxOrbSpeed)
                ____rigid.velocity = ____rigid.velocity.normalized * MaxOrbSpeed;
        }
    }
}
