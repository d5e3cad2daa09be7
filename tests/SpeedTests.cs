/*
 * Exercises the speed features through the game's menu, key, scenes and saved prefs, each from a
 * fresh first scene, checking results by state and by how often a log line appears.
 */
using System.Collections.Generic;
using System.Linq;
using PeglinMaxSpeed.Core;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace PeglinMaxSpeed.Tests
{
    public class SpeedTests : GameTest
    {
        [Fact]
        public void MenuOffersTheConfiguredSpeedsAndLogsThemOnce()
        {
            // The menu is opened twice so the checks below show that the work and its log happen
            // once.
            OpenMenu();
            OpenMenu();
            var option = Menu.SpeedupAmountOption;
            Assert.Equal(new[] { 2f, 3f, 5f, 6f, 10f, 15f }, option.FloatValues);
            // The game's own label for 2x stays; 5x gets one made from the last label, "3x".
            Assert.True(option.textItems[0].isTranslatable);
            Assert.Equal("5x", option.textItems[2].item);
            Assert.Equal(1, Count("Speed options: 2, 3, 5, 6, 10, 15."));
        }

        [Fact]
        public void SavedSpeedNotOfferedMovesToTheNearest()
        {
            // 1.5 isn't offered, so loading the first scene snaps it to the nearest speed, 2, and
            // after a frame the prefs hold 2 as well.
            PlayerPrefs.SetFloat("SpeedupLevel", 1.5f);
            LoadFirstScene();
            Assert.Equal(2f, SettingsManager.Instance.SpeedupLevel);
            Frames(1, 0.02f);
            Assert.Equal(2f, PlayerPrefs.GetFloat("SpeedupLevel", 0f));
        }

        [Fact]
        public void KeyAndButtonStepThroughEverySpeed()
        {
            var seen = new List<float>();
            // Seven presses from normal speed: six step through the offered speeds and the seventh
            // returns to 1 with speed-up off, while the saved level keeps the last, 15. The
            // indicator's toggle then starts again at the lowest, 2.
            for (int i = 0; i < 7; ++i)
            {
                PressKey();
                seen.Add(Time.timeScale);
            }
            Assert.Equal(new[] { 2f, 3f, 5f, 6f, 10f, 15f, 1f }, seen);
            Assert.False(TimescaleManager.Instance.isSpedUp);
            Assert.Equal(15f, PlayerPrefs.GetFloat("SpeedupLevel", 0f));
            Object.FindObjectOfType<PeglinUI.SpeedupIndicator>().ToggleSpeedup();
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void HoldModeAndCycleSpeedsOffKeepTheGamesKey()
        {
            // In hold mode the press gives 2x, and one frame without it brings back 1.
            SettingsManager.Instance.SpeedupToggle = false;
            PressKey();
            Assert.Equal(2f, Time.timeScale);
            Frames(1, 0.02f);
            Assert.Equal(1f, Time.timeScale);

            SettingsManager.Instance.SpeedupToggle = true;
            // With cycling off, two presses end back at 1, as with the game's own toggle.
            Plugin.CycleSpeeds.Value = false;
            PressKey();
            PressKey();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SpeedupIsRestoredOnlyWhenARunStarts()
        {
            PressKey();
            // Speed-up is saved as on, but neither a fresh first scene nor a battle restores it.
            // Only the run-start scene does, and with remembering off the speed stays at 1.
            LoadFirstScene();
            SceneManager.LoadScene("Battle");
            Assert.Equal(1f, Time.timeScale);
            SceneManager.LoadScene("PostMainMenu");
            Assert.Equal(2f, Time.timeScale);
            Assert.True(TimescaleManager.Instance.isSpedUp);

            Plugin.RememberSpeedup.Value = false;
            SceneManager.LoadScene("PostMainMenu");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void HintReplacesTheWarningOnOpenAndApply()
        {
            // At 3x the game keeps its card showing, and its text would read the warning again.
            SettingsManager.Instance.SpeedupLevel = 3f;
            OpenMenu();
            var label = Menu.SpeedupWarning.GetComponentInChildren<TMP_Text>(true);
            Assert.True(Menu.SpeedupWarning.activeSelf);
            Assert.Equal(SpeedHint.Line, label.text);
            // At 2x the game hides it.
            Menu.SpeedupAmountOption.currentIndex = 0;
            Menu.ApplySpeedupAmount();
            Assert.True(Menu.SpeedupWarning.activeSelf);
            Assert.Equal(SpeedHint.Line, label.text);
            Assert.True(label.enableWordWrapping);
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void GameWarningStaysWithAFixOff(bool fixPhysics, bool hideWarning)
        {
            // Each case turns off one of the two settings; either way the card is hidden at 2x and
            // shows the game's own text at 3x.
            Plugin.FixPhysics.Value = fixPhysics;
            Plugin.HideSpeedWarning.Value = hideWarning;
            OpenMenu();
            Assert.False(Menu.SpeedupWarning.activeSelf);
            Menu.SpeedupAmountOption.currentIndex = 1;
            Menu.ApplySpeedupAmount();
            Assert.True(Menu.SpeedupWarning.activeSelf);
            Assert.Equal("3x speed may cause bugs with physics collisions",
                Menu.SpeedupWarning.GetComponentInChildren<TMP_Text>(true).text);
        }

        [Fact]
        public void ControlsMoveBelowTheWarningOnce()
        {
            OpenMenu();
            OpenMenu();
            Transform list = Menu.SpeedupWarning.transform.parent;
            // Row names in sibling order; with the menu opened twice, the move is made and logged
            // once.
            var rows = Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject.name);
            Assert.Equal(new[] { "Music Volume", "Speedup Amount", "Speedup Warning", "Speedup Controls", "Screen Shake" }, rows);
            Assert.Equal(1, Count("Speedup Controls moved below Speedup Amount."));
        }

        [Fact]
        public void UnreachableSpeedIsLoggedOnce()
        {
            PressKey();
            PressKey();
            PressKey();
            // Three presses ask for 5x, but at 30 frames a second a 0.1s maximum frame allows only
            // 3x; over 120 frames this is logged once.
            Frames(120, 1f / 30f);
            Assert.Equal(1, Count("5x runs at about 3x"));
        }
    }
}
