/*
 * Calls the static helpers for speed options, physics timing, speed ceiling and run-start restore
 * with small worked inputs. Then drives lookups, transpilers and the menu layout into their
 * failure branches and counts the warning each one logs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection.Emit;
using HarmonyLib;
using PeglinMaxSpeed.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace PeglinMaxSpeed.Tests
{
    // The rules the jobs rest on, and the error paths of the parts that reach into the game.
    public class RuleTests : GameTest
    {
        [Fact]
        public void ParseDropsWhatCantBeAppliedAndSorts()
        {
            // abc isn't a number, 1 and 16 are dropped, and the second 3 collapses into the first,
            // which leaves 2.5, 3 and 15 in order.
            Assert.Equal(new[] { 2.5f, 3f, 15f }, SpeedOptions.Parse(" 15, abc, 1, 16, 3, 2.5, 3"));
            Assert.Empty(SpeedOptions.Parse(" "));
        }

        [Fact]
        public void ChooseKeepsMenuLabelsAndMakesTheRest()
        {
            float[] values = { 1.5f, 2f, 3f };
            string[] labels = { "a", "b", "c" };
            // 2 is on the menu, so it keeps the label b; 5 isn't, so the given function makes its
            // label.
            var (chosen, chosenLabels) = SpeedOptions.Choose(values, labels, new[] { 2f, 5f }, speed => speed + "!");
            Assert.Equal(new[] { 2f, 5f }, chosen);
            Assert.Equal(new[] { "b", "5!" }, chosenLabels);
            Assert.Same(values, SpeedOptions.Choose(values, labels, new float[0], speed => "").values);
            Assert.Throws<ArgumentException>(() => SpeedOptions.Choose(values, new[] { "a" }, new[] { 2f }, speed => ""));
        }

        [Fact]
        public void ResolveFallsBackToTheGamesSpeeds()
        {
            // Both inputs are dropped, so a copy of the game's speeds is used and the input counts
            // as rejected; an empty input falls back without that flag.
            var (parsed, values, rejected) = SpeedOptions.Resolve("0.5,99");
            Assert.Empty(parsed);
            Assert.Equal(SpeedOptions.GameSpeeds, values);
            Assert.NotSame(SpeedOptions.GameSpeeds, values);
            Assert.True(rejected);
            Assert.False(SpeedOptions.Resolve("").rejected);
            Assert.Equal(new[] { 4f }, SpeedOptions.Resolve("4").values);
        }

        [Fact]
        public void SnapSavedMovesOnlyAnUnofferedSpeedToTheNearest()
        {
            float[] offered = { 2f, 3f, 6f };
            // Null leaves the saved speed alone: here it is offered, or nothing is offered. 2.5,
            // midway, goes to 2, and 10 goes to the top speed, 6.
            Assert.Null(SpeedOptions.SnapSaved(offered, 3f));
            Assert.Null(SpeedOptions.SnapSaved(new float[0], 3f));
            Assert.Equal(2f, SpeedOptions.SnapSaved(offered, 2.5f));
            Assert.Equal(6f, SpeedOptions.SnapSaved(offered, 10f));
            Assert.Equal(7f, SpeedOptions.Nearest(new float[0], 7f));
        }

        [Fact]
        public void LabelReplacesOnlyTheTemplatesOwnNumber()
        {
            // Only the old speed's own 2 is replaced, not the one in x2; in 12x the number isn't
            // 2, so a new label is made, as with no template.
            Assert.Equal("Speed 5x (x2)", SpeedOptions.Label("Speed 2x (x2)", 2f, 5f));
            Assert.Equal("2.5x", SpeedOptions.Label("12x", 2f, 2.5f));
            Assert.Equal("6x", SpeedOptions.Label(null, 3f, 6f));
        }

        [Fact]
        public void NextInCycleStepsUpThenBackToNormal()
        {
            float[] speeds = { 2f, 3f, 5f };
            // When off, the cycle starts at the lowest speed; when on, it steps to the next higher
            // speed, and past the highest it goes back to 1.
            Assert.Equal(2f, SpeedOptions.NextInCycle(speeds, false, 5f));
            Assert.Equal(5f, SpeedOptions.NextInCycle(speeds, true, 3f));
            Assert.Equal(1f, SpeedOptions.NextInCycle(speeds, true, 5f));
            Assert.Equal(1f, SpeedOptions.NextInCycle(new float[0], false, 1f));
        }

        [Fact]
        public void FormatIsTheSameInEveryCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // A culture with a comma decimal, so both format and parse must ignore it; the finally
            // block restores it for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(new[] { "2", "2.5", "1.23" }, new[] { 2f, 2.5f, 1.234f }.Select(SpeedOptions.Format));
                Assert.Equal(new[] { 2.5f }, SpeedOptions.Parse("2.5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void StepsForRoundsUpAllowingForFloatError()
        {
            // 1/0.02 is 50 but can land a hair over in float and still gives 50, while 1.01 rounds
            // up to 51; a negative time or a zero step gives none.
            Assert.Equal(50, PhysicsTiming.StepsFor(1.0f, 0.02f));
            Assert.Equal(51, PhysicsTiming.StepsFor(1.01f, 0.02f));
            Assert.Equal(0, PhysicsTiming.StepsFor(-1f, 0.02f));
            Assert.Equal(0, PhysicsTiming.StepsFor(1f, 0f));
        }

        [Fact]
        public void CeilingFollowsTheFrameTime()
        {
            // A 0.1s maximum frame over 1/60s frames allows 6x; a frame over the maximum, or of
            // zero, caps at 1.
            Assert.Equal(6f, SpeedCeiling.Cap(0.1f, 1f / 60f), 3);
            Assert.Equal(1f, SpeedCeiling.Cap(0.1f, 0.5f));
            Assert.Equal(1f, SpeedCeiling.Cap(0.1f, 0f));
            Assert.True(SpeedCeiling.FallsShort(10f, 6f));
            // Within the tolerance of 95%.
            Assert.False(SpeedCeiling.FallsShort(6f, 5.8f));
            Assert.False(SpeedCeiling.FallsShort(1f, 0.5f));
            // Frames of 0.025s are 40 a second; zero gives 0.
            Assert.Equal(40f, SpeedCeiling.Fps(0.025f), 3);
            Assert.Equal(0f, SpeedCeiling.Fps(0f));
        }

        [Fact]
        public void RestoreNeedsEveryCondition()
        {
            // It restores only with the third flag false and the other three true; each later case
            // flips one flag.
            Assert.True(RunStart.ShouldRestoreSpeedup(true, true, false, true));
            Assert.False(RunStart.ShouldRestoreSpeedup(false, true, false, true));
            Assert.False(RunStart.ShouldRestoreSpeedup(true, false, false, true));
            Assert.False(RunStart.ShouldRestoreSpeedup(true, true, true, true));
            Assert.False(RunStart.ShouldRestoreSpeedup(true, true, false, false));
        }

        [Fact]
        public void MissingGameMembersTurnTheirPartOff()
        {
            // A failed lookup returns null and logs its line once.
            Assert.Null(GameAccess.Field<SettingsManager, float>("_gone"));
            Assert.Null(GameAccess.Method<LongPeg>("Gone"));
            Assert.Equal(1, Count("SettingsManager._gone wasn't found; the part of the mod that uses it is off."));
            Assert.Equal(1, Count("LongPeg.Gone wasn't found"));
        }

        [Fact]
        public void TranspilersWarnWhenTheWaitIsGone()
        {
            // No wait in this body: both transpilers hand back the two instructions as they are
            // and log that the fix is off.
            var code = new List<CodeInstruction> { new CodeInstruction(OpCodes.Ldnull), new CodeInstruction(OpCodes.Ret) };
            var original = AccessTools.Method(typeof(Bomb), "Start");
            Assert.Equal(2, WaitTranspiler.ReplaceWaitForSeconds(code, original).Count());
            Assert.Equal(2, WaitTranspiler.ReplaceFirstFrameWait(code, original).Count());
            Assert.Equal(1, Count("No timed wait found in Bomb; that fix isn't applied on this game version."));
            Assert.Equal(1, Count("No frame wait found in Bomb"));
        }

        [Fact]
        public void LayoutLeavesRowsThatArentSingleRows()
        {
            // Without its Selectable the controls option doesn't count as a single row, so it
            // stays at index 1 and the skip is logged.
            UnityEngine.Object.Destroy(Menu.SpeedupControlsOption.GetComponent<Selectable>());
            OpenMenu();
            Assert.Equal(1, Menu.SpeedupControlsOption.transform.GetSiblingIndex());
            Assert.Equal(1, Count("aren't single rows in one list; their order is unchanged."));

            // Both options inside one row can't be moved apart.
            Menu.SpeedupControlsOption.transform.SetParent(Menu.SpeedupAmountOption.transform);
            OpenMenu();
            Assert.Equal(1, Count("aren't in the same list as expected"));
        }
    }
}
