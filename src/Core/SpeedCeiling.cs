namespace PeglinMaxSpeed.Core
{
    /// <summary>
    /// Keeps the requested speedup realistic for the frame rate the host actually achieves.
    /// </summary>
    /// <remarks>
    /// <para>A speedup runs more fixed physics steps inside every rendered frame.  If the frames
    ///     themselves take longer than the game's expected frame time, the requested speedup can't be
    ///     reached, so the highest reachable one is worked out from the measured frame time (see
    ///     <see cref="Cap"/>), within a small tolerance (see <see cref="ToleranceFraction"/>).</para>
    /// <para>Kept in a namespace with no Peglin types in it, so the rule can be tested without the
    ///     game installed.</para>
    /// </remarks>
    public static class SpeedCeiling
    {
        /// <summary>The share of the requested speedup a host must sustain before it counts as
        /// running at that speed.  Below it, the speedup falls short (see <see cref="FallsShort"/>).
        /// The tolerance allows for natural variation in frame-rate measurements.
        /// </summary>
        public const float ToleranceFraction = 0.95f;

        /// <summary>
        /// The highest speedup the host can run at, given the time it takes to render one frame.
        /// Returns 1 when a frame takes at least <paramref name="maxFrameTime"/>, or when either time
        /// is not positive.
        /// </summary>
        public static float Cap(float maxFrameTime, float frameTime)
        {
            // Non-positive times would make the division meaningless or infinite, so normal speed
            // is reported instead.
            if (maxFrameTime <= 0f || frameTime <= 0f) return 1f;

            // Example: a 1/60 s expected frame with frames taking 1/40 s gives 40/60, under 1, so
            // 1; frames at 1/120 s give a cap of 2.
            float cap = maxFrameTime / frameTime;
            // Never below 1, since slowing the game under normal speed is not a speedup.
            return cap > 1f ? cap : 1f;
        }

        /// <summary>
        /// Whether <paramref name="requested"/> is a speedup worth applying, and <paramref name="cap"/>
        /// shows the host can't sustain it.
        /// </summary>
        /// <param name="cap">Highest speedup the host can sustain—see <see cref="Cap"/>.</param>
        public static bool FallsShort(float requested, float cap) => requested > 1f && cap < requested * ToleranceFraction;

        /// <summary>The host's frame rate for its frame time, for telling players why a speedup was
        /// held.  0 when the frame time says nothing.</summary>
        public static float Fps(float frameTime)
        {
            // Example: a frame time of 0.025 s gives 40 fps.
            return frameTime > 0f ? 1f / frameTime : 0f;
        }
    }
}
