using System.Collections;
using HarmonyLib;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // The orb's last hit peg is recorded after the next physics step instead of on the
    // game's own schedule.
    [HarmonyPatch(typeof(PachinkoBall), "WaitAndTrackLastPegHit")]
    internal static class TrackLastPegHitEachStep
    {
        // Hands the game a coroutine of its own in place of the game's.
        private static bool Prefix(PachinkoBall __instance, GameObject hitPeg, ref IEnumerator __result)
        {
            if (!Plugin.FixPhysics.Value)
                return true;

            // Returning false skips the game's method, so this coroutine is the only one that
            // runs.
            __result = TrackAfterPhysicsStep(__instance, hitPeg);
            return false;
        }

        private static IEnumerator TrackAfterPhysicsStep(PachinkoBall orb, GameObject hitPeg)
        {
            yield return new WaitForFixedUpdate();
            orb.lastHitPeg = hitPeg;
        }
    }
}
