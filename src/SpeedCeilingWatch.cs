using PeglinMaxSpeed.Core;
using UnityEngine;

namespace PeglinMaxSpeed
{
    // Says once when the framerate means the game can't reach what the speed setting asks for;
    // this runs only while the game is sped up.
    internal class SpeedCeilingWatch : MonoBehaviour
    {
        // The span the frame time is averaged over.
        private const double SampleSeconds = 2;

        private double _sampledSeconds;
        private int _sampledFrames;
        private float _reportedFor = -1;

        private void Update()
        {
            float timeScale = Time.timeScale;
            // At 1x or below, or with no frame-time cap, there is nothing to report and sampling
            // starts over.
            if (timeScale <= 1f || Time.maximumDeltaTime <= 0f)
            {
                Reset();
                return;
            }

            // Unscaled time measures the real frame rate, which the speed setting doesn't change.
            _sampledSeconds += Time.unscaledDeltaTime;
            ++_sampledFrames;
            if (_sampledSeconds < SampleSeconds)
                return;

            // Averaged over at least two seconds, for example 120 frames in 2s give about 0.0167s.
            float frameTime = (float)(_sampledSeconds / _sampledFrames);
            _sampledSeconds = 0;
            _sampledFrames = 0;

            float attainable = SpeedCeiling.Cap(Time.maximumDeltaTime, frameTime);
            // Each speed is reported once; the same shortfall isn't logged again every two
            // seconds.
            if (!SpeedCeiling.FallsShort(timeScale, attainable) || timeScale == _reportedFor)
                return;

            _reportedFor = timeScale;
            Plugin.Log.LogInfo(
                $"At about {Mathf.RoundToInt(SpeedCeiling.Fps(frameTime))} fps, {SpeedOptions.Format(timeScale)}x runs at about " +
                $"{SpeedOptions.Format(RoundDown(attainable))}x: Peglin lets one frame cover at most {SpeedOptions.Format(Time.maximumDeltaTime)}s of game time. " +
                "A lower speed plays just as fast here, and smoother.");
        }

        /// <summary>
        /// Clearing _reportedFor lets a speed be reported again after the game slows down and
        /// speeds back up.
        /// </summary>
        private void Reset()
        {
            _sampledSeconds = 0;
            _sampledFrames = 0;
            _reportedFor = -1;
        }

        // Rounds down to one decimal, so the reported speed isn't overstated.
        private static float RoundDown(float value)
        {
            return Mathf.Floor(value * 10f) / 10f;
        }
    }
}
