using System;

namespace PeglinMaxSpeed.Core
{
    /// <summary>
    /// Works out how many physics steps a length of game time covers.
    /// </summary>
    /// <remarks>
    ///     Partway through a step is not a step, so the count is rounded up: rounding down would
    ///     make a predicted landing fall short by the sliver at the end of the final step.
    ///
    ///     Rounding up would overshoot a time that already falls on a step boundary by a whole step
    ///     when single-precision arithmetic leaves it just above the exact count, so the count is
    ///     allowed a small slack first: one part in a million of its size, and at least 1e-4.
    ///
    ///     Kept in a namespace with no Peglin code in it, so the arithmetic can be tested without
    ///     the game installed.
    /// </remarks>
    public static class PhysicsTiming
    {
        /// <summary>
        /// Zero or negative time or step gives 0 steps, so callers never divide by zero or get a
        /// negative count.
        /// </summary>
        public static int StepsFor(float seconds, float step)
        {
            if (seconds <= 0f || step <= 0f) return 0;

            // The slack only forgives rounding error near a whole step count.
            double steps = seconds / step;
            // Example: 1.0 / 0.02 might come out as 50.0000007; the slack of 1e-4 takes it below
            // 50 and Ceiling gives 50, not 51. 1.01 / 0.02 = 50.5 still gives 51.
            return (int)Math.Ceiling(steps - Math.Max(1e-4, steps * 1e-6));
        }
    }
}
