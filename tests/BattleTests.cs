using System.Linq;
using Battle.PegBehaviour;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PeglinMaxSpeed.Tests
{
    // Each battle piece as the physics steps see it; 0.1s frames at 1x hold five steps each.
    public class BattleTests : GameTest
    {
        public BattleTests() => SceneManager.LoadScene("Battle");

        private static T Find<T>() => Object.FindObjectOfType<T>();

        [Fact]
        public void OrbIsCappedAndItsHitRecordedAfterTheNextStep()
        {
            var orb = Find<PachinkoBall>();
            var body = orb.GetComponent<Rigidbody2D>();
            var hits = EachStep(() => orb.lastHitPeg, 1, 0.04f);
            Assert.Equal(new[] { null, "Peg" }, hits.Select(peg => peg?.name));
            Assert.Equal(50f, body.velocity.magnitude, 3);
            Assert.Equal(0.6f, body.velocity.normalized.x, 3);
        }

        [Fact]
        public void WaitsAreCountedInPhysicsSteps()
        {
            var slime = Find<SlimeOnlyPeg>();
            var bomb = Find<Bomb>();
            var steps = EachStep(() => (slime.poppedCollidersEnabled, bomb.isSetUp), 6, 0.1f);
            // 0.5s of waiting is 25 steps of 0.02s; the bomb sets up after one step.
            Assert.Equal(25, steps.Count(step => !step.poppedCollidersEnabled));
            Assert.Equal(new[] { false, true }, steps.Take(2).Select(step => step.isSetUp));
        }

        [Fact]
        public void PegsAndGhostOrbUpdateEachStep()
        {
            var flickering = Find<FlickeringPeg>();
            var ghost = Find<GhostOrbPachinko>();
            var longPeg = Find<LongPeg>();
            // Its 0.3s delay is 15 steps, ending within the eighth 0.04s frame.
            var fade = EachStep(() => flickering.fadeUpdate, 8, 0.04f);
            Assert.Equal(15, fade.Count(update => update == null));
            Assert.Equal(UpdateType.Fixed, fade.Last());
            int updates = flickering.updates;
            int ghostSteps = ghost.steps;
            var timer = EachStep(() => longPeg.timer, 1, 0.1f);
            // Five steps and one frame.
            Assert.Equal(updates + 6, flickering.updates);
            Assert.Equal(ghostSteps + 6, ghost.steps);
            Assert.Equal(0.02f, timer[1] - timer[0], 4);
            Assert.Equal(timer[4], longPeg.timer);
        }
    }
}
