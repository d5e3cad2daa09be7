/*
 * Checks what the plug-in reports at load: the patch count in the load log, the game-version check
 * called by reflection, and that warnings still reach the log with logging off.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace PeglinMaxSpeed.Tests
{
    public class LoadTests : GameTest
    {
        [Fact]
        public void EveryPatchIsApplied()
        {
            Assert.Contains("PeglinMaxSpeed 1.2.0 loaded (19 patches applied).", LoadLog);
            Assert.DoesNotContain("[Warning", LoadLog);
        }

        [Fact]
        public void OnlyAnotherGameVersionIsWarnedAbout()
        {
            var plugin = Object.FindObjectOfType<Plugin>();
            var check = typeof(Plugin).GetMethod("CheckGameVersion", BindingFlags.Instance | BindingFlags.NonPublic);
            check.Invoke(plugin, null);
            Assert.Equal("", Log.ToString());
            Application.version = "2.0.13";
            check.Invoke(plugin, null);
            // Restored before the assert, so a failing assert can't leave the changed version to
            // later tests.
            Application.version = "2.0.12";
            Assert.Contains("was built for Peglin v2.0.12, but this is Peglin v2.0.13.", Log.ToString());
        }

        [Fact]
        public void EnableLoggingOffKeepsOnlyWarnings()
        {
            Plugin.EnableLogging.Value = false;
            // Removing the option sends the menu code down its warning path.
            Menu.SpeedupControlsOption = null;
            OpenMenu();
            Assert.Equal(0, Count("Speed options"));
            Assert.Equal(1, Count("[Warning:PeglinMaxSpeed] Options menu has no Speedup Amount or Speedup Controls option"));
        }
    }
}
