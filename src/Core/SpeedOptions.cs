using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace PeglinMaxSpeed.Core
{
    /// <summary>Works out which speedups the options menu offers, and what each one is called.</summary>
    /// <remarks>
    ///     The menu's own values are replaced with the configured speedups; a value keeps the menu's
    ///     label where the menu has one, and gets a label made for it otherwise.
    ///
    ///     Kept in a namespace with no Unity types in it, so this can be tested without the game.
    /// </remarks>
    public static class SpeedOptions
    {
        /// <summary>
        /// The speedups used when no configured speedup is usable.
        /// </summary>
        public static readonly float[] GameSpeeds = { 1.5f, 2f, 3f };

        /// <summary>
        /// The highest speedup multiplier a configured list may hold.
        /// </summary>
        public const float MaxSpeed = 15f;

        /// <summary>
        /// The recommended speedups the mod offers without configuration.
        /// </summary>
        public const string DefaultSpeeds = "2,3,5,6,10,15";

        /// <summary>
        /// The smallest multiplier that counts as a speedup.
        /// </summary>
        public const float NormalSpeed = 1f;

        /// <summary>
        /// Reads a configured speedup list, dropping anything the mod can't apply.
        /// </summary>
        /// <remarks>
        ///     Entries that don't parse, are not above normal speed, exceed <see cref="MaxSpeed"/>,
        ///     or repeat an earlier entry are dropped rather than clamped.  The result is sorted.
        /// </remarks>
        public static List<float> Parse(string csv)
        {
            List<float> speeds = new List<float>();
            if (string.IsNullOrWhiteSpace(csv)) return speeds;

            foreach (string entry in csv.Split(','))
            {
                // The invariant culture keeps "2.5" readable on a machine whose culture uses
                // decimal commas; a comma could not work there anyway, being the separator.
                // Duplicates are compared by exact float value.
                if (float.TryParse(entry.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float speed) && speed > NormalSpeed && speed <= MaxSpeed && !speeds.Contains(speed))
                    speeds.Add(speed);
            }
            // Sorting is what NextInCycle relies on to step upward through the list.
            speeds.Sort();
            return speeds;
        }

        /// <summary>
        /// Replaces the menu's values with the configured speedups, keeping the menu's label for
        /// each value it already has.
        /// </summary>
        /// <param name="labels">The menu's label for each of its values.</param>
        /// <param name="chosen">The configured speedup list, ascending and deduplicated.</param>
        /// <param name="makeLabel">Called for a speedup the menu has no label for.</param>
        public static (float[] values, T[] labels) Choose<T>(float[] values, T[] labels, IReadOnlyList<float> chosen, Func<float, T> makeLabel)
        {
            // Labels are matched to values by index, so unequal lengths would hand some value the
            // wrong label.
            if (values.Length != labels.Length)
                throw new ArgumentException("Every speed needs exactly one label.");
            // Nothing configured: the menu's own values.
            if (chosen.Count == 0) return (values, labels);

            // A value brings its menu label with it; one the menu has no label for gets one made.
            T[] relabelled = chosen.Select(speed =>
            {
                // An exact float match is needed to reuse a label; 2.0001 will not pick up the
                // label for 2.
                int slot = Array.IndexOf(values, speed);
                // Example: menu values {1.5, 2, 3} with chosen {2, 5} keep 2's label and make one
                // for 5.
                return slot < 0 ? makeLabel(speed) : labels[slot];
            }).ToArray();

            return (chosen.ToArray(), relabelled);
        }

        /// <summary>
        /// Reads the configured speedup list, falling back to <see cref="GameSpeeds"/> when nothing
        /// usable is left.
        /// </summary>
        /// <returns>
        /// The parsed list, the values to configure, and whether the player's own non-blank list was
        /// rejected.
        /// </returns>
        public static (List<float> parsed, float[] values, bool rejected) Resolve(string csv)
        {
            List<float> parsed = Parse(csv);
            // A copy of GameSpeeds is returned, so a caller changing the array cannot change the
            // shared fallback.
            float[] values = parsed.Count > 0 ? parsed.ToArray() : GameSpeeds.ToArray();
            // A blank setting is not counted as rejected: it simply means nothing was configured.
            bool rejected = parsed.Count == 0 && !string.IsNullOrWhiteSpace(csv);
            return (parsed, values, rejected);
        }

        /// <summary>
        /// The offered speedup nearest a saved value that isn't offered, or null when the saved value
        /// is offered or nothing is.
        /// </summary>
        public static float? SnapSaved(IReadOnlyList<float> offered, float saved)
        {
            if (offered.Count == 0 || offered.Contains(saved)) return null;
            return Nearest(offered, saved);
        }

        /// <summary>
        /// The speedup in <paramref name="speeds"/> closest to <paramref name="speed"/>, the lower one
        /// on a tie; <paramref name="speed"/> itself when the list is empty.
        /// </summary>
        public static float Nearest(IReadOnlyList<float> speeds, float speed)
        {
            if (speeds.Count == 0) return speed;
            // Example: offered {2, 3} and saved 2.5 is a tie, so 2 is chosen.
            return speeds.OrderBy(option => Math.Abs(option - speed)).ThenBy(option => option).First();
        }

        /// <summary>
        /// The label for a speedup value, built from a menu label written for another value.
        /// </summary>
        /// <remarks>
        ///     The first standalone occurrence of the template's number is replaced with the value,
        ///     so the rest of the template stays as it is.  Without a template, or without that number
        ///     in it, the label is the value followed by "x".
        /// </remarks>
        public static string Label(string template, float templateValue, float value)
        {
            string configured = Format(value);
            if (!string.IsNullOrEmpty(template))
            {
                // The lookarounds keep the template's number from matching inside a longer one, so
                // with a template value of 2, the 2 in "12" or "2.5" is not replaced.
                Regex number = new Regex("(?<![\\d.,])" + Regex.Escape(Format(templateValue)) + "(?![\\d.,])");
                if (number.IsMatch(template))
                    return number.Replace(template, configured, count: 1);
            }
            // Example: no template and a value of 2.5 gives "2.5x".
            return configured + "x";
        }

        /// <summary>
        /// The speedup the amount option moves to next: the next speedup up from what's on, and back
        /// to normal after the highest.
        /// </summary>
        public static float NextInCycle(IReadOnlyList<float> speeds, bool spedUp, float currentSpeed)
        {
            if (speeds.Count == 0)
                return NormalSpeed;
            // Turning the speedup on always starts at the lowest configured speedup.
            if (!spedUp)
                return speeds[0];
            foreach (float speed in speeds)
            {
                // Assumes speeds are ascending; example: {2, 3, 5} at 3 gives 5, and at 5 gives
                // normal speed.
                if (speed > currentSpeed)
                    return speed;
            }
            return NormalSpeed;
        }

        /// <summary>
        /// Formats a multiplier the way the label expects it: whole where it is whole, otherwise with
        /// no more than two decimals, never with a culture's decimal comma.
        /// </summary>
        public static string Format(float value) => value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
