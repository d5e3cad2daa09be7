// The host: loads the plug-in as BepInEx's chainloader does, sets up the stand-in game's first
// scene, then takes the player's actions, one command a line, playing frames through the
// stand-in player loop. Files (config, log, saved prefs) go to the working folder.
using System;
using System.Globalization;
using System.Linq;
using Battle.PegBehaviour;
using PeglinMaxSpeed;
using PeglinMaxSpeed.Core;
using PeglinUI;
using PeglinUI.SettingsMenu;
using UnityEngine;
using UnityEngine.SceneManagement;

const string Commands = "Commands: key | button | toggle on|off | options | amount X | scene NAME | frames N FPS | quit";
const float Fps = 60f;

var loader = new GameObject("BepInEx_Manager");
UnityEngine.Object.DontDestroyOnLoad(loader);
loader.AddComponent<Plugin>();
GameObject game = FirstScene.Load();
var menu = game.GetComponentInChildren<OptionsMenu>(true);
Console.WriteLine(Commands);

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (!Run(words))
    {
        Console.WriteLine(Commands);
        continue;
    }
    Console.WriteLine($"Time scale {SpeedOptions.Format(Time.timeScale)}, {(TimescaleManager.Instance.isSpedUp ? "sped up" : "not sped up")}, " +
                      $"Speedup Amount {SpeedOptions.Format(SettingsManager.Instance.SpeedupLevel)}x.");
}

bool Run(string[] words)
{
    switch (words[0])
    {
        case "key" when words.Length == 1:
            Rewired.ReInput.GetPlayer(0).Press(24);
            PlayerLoop.Frame(1f / Fps);
            return true;
        case "button" when words.Length == 1:
            game.GetComponentInChildren<SpeedupIndicator>(false).ToggleSpeedup();
            PlayerLoop.Frame(1f / Fps);
            return true;
        case "toggle" when words.Length == 2 && (words[1] == "on" || words[1] == "off"):
            SettingsManager.Instance.SpeedupToggle = words[1] == "on";
            PlayerLoop.Frame(1f / Fps);
            return true;
        case "options" when words.Length == 1:
            menu.gameObject.SetActive(false);
            menu.gameObject.SetActive(true);
            PrintMenu();
            return true;
        case "amount" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float amount):
            int index = Array.IndexOf(menu.SpeedupAmountOption.FloatValues, amount);
            if (!menu.gameObject.activeSelf || index < 0)
                return false;
            menu.SpeedupAmountOption.currentIndex = index;
            menu.ApplySpeedupAmount();
            PlayerLoop.Frame(1f / Fps);
            PrintMenu();
            return true;
        case "scene" when words.Length == 2:
            SceneManager.LoadScene(words[1]);
            return true;
        case "frames" when words.Length == 3 && int.TryParse(words[1], out int frames) && frames >= 0 &&
                           float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float fps) && fps > 0f:
            for (int i = 0; i < frames; ++i)
                PlayerLoop.Frame(1f / fps);
            PrintBattle();
            return true;
        default:
            return false;
    }
}

void PrintMenu()
{
    var option = menu.SpeedupAmountOption;
    Console.WriteLine("Speedup Amount: " + string.Join(" ", option.textItems.Select((label, i) =>
    {
        string text = label.isTranslatable ? I2.Loc.LocalizationManager.GetTranslation(label.item) : label.item;
        return i == option.currentIndex ? $"[{text}]" : text;
    })));
    var card = menu.SpeedupWarning;
    Console.WriteLine($"Warning card ({(card.activeSelf ? "shown" : "hidden")}): {card.GetComponentInChildren<TMPro.TMP_Text>(true).text}");
    Transform list = card.transform.parent;
    Console.WriteLine("Rows: " + string.Join(" | ", Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).gameObject.name)));
}

void PrintBattle()
{
    var orb = UnityEngine.Object.FindObjectOfType<PachinkoBall>();
    if (orb == null)
        return;
    var flicker = UnityEngine.Object.FindObjectOfType<FlickeringPeg>();
    Console.WriteLine($"Orb speed {SpeedOptions.Format(orb.GetComponent<Rigidbody2D>().velocity.magnitude)}, last hit peg {(orb.lastHitPeg == null ? "none" : orb.lastHitPeg.name)}; " +
                      $"slime peg colliders {(UnityEngine.Object.FindObjectOfType<SlimeOnlyPeg>().poppedCollidersEnabled ? "back" : "off")}; " +
                      $"bomb {(UnityEngine.Object.FindObjectOfType<Bomb>().isSetUp ? "set up" : "not set up")}; " +
                      $"flickering peg fade on {flicker.fadeUpdate?.ToString() ?? "none yet"} update, {flicker.updates} Updates; " +
                      $"long peg timer {SpeedOptions.Format(UnityEngine.Object.FindObjectOfType<LongPeg>().timer)}s; " +
                      $"ghost orb {UnityEngine.Object.FindObjectOfType<GhostOrbPachinko>().steps} steps.");
}
