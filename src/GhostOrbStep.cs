using HarmonyLib;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // Also updates the ghost orb (the predicted path of the orb) once per physics step,
    // so the prediction keeps up at high speeds.
    [HarmonyPatch(typeof(GhostOrbPachinko), "OnEnable")]
    internal static class GhostOrbStepPatch
    {
        // Off when the game's field is missing.
        private static bool Prepare()
        {
            return GhostOrbStepper.IsDummy != null;
        }

        // Adds the per-step component once; later enables find it already there.
        private static void Postfix(GhostOrbPachinko __instance)
        {
            // Checked by type, so repeated enables never stack a second stepper.
            if (__instance.GetComponent<GhostOrbStepper>() == null)
                __instance.gameObject.AddComponent<GhostOrbStepper>();
        }
    }

    internal class GhostOrbStepper : MonoBehaviour
    {
        // Dummy ghost orbs are not stepped.
        internal static readonly AccessTools.FieldRef<GhostOrbPachinko, bool> IsDummy =
            GameAccess.Field<GhostOrbPachinko, bool>("_isDummy");

        private GhostOrbPachinko _ghostOrb;
        private PachinkoBall _orb;

        private void Awake()
        {
            _ghostOrb = GetComponent<GhostOrbPachinko>();
            _orb = GetComponent<PachinkoBall>();
        }

        private void FixedUpdate()
        {
            if (!Plugin.FixPhysics.Value || _ghostOrb == null || !_ghostOrb.enabled)
                return;

            // Skips orbs marked dummy either on the ghost component or on the orb itself.
            if (!IsDummy(_ghostOrb) && !(_orb != null && _orb.IsDummy))
                _ghostOrb.DoUpdate(Physics2D.defaultPhysicsScene);
        }
    }
}
