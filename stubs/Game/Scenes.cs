// Stand-in for the game's scenes, built in code: the first scene, which the host loads after the
// plug-in, and a battle with one of each piece the plug-in patches. Not the game's scenes.
using I2.Loc;
using PeglinUI.SettingsMenu;
using PeglinUI.SettingsMenu.Options;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class FirstScene
{
    // The managers, the speed button and the options menu, closed; kept across scenes.
    public static GameObject Load()
    {
        LocalizationManager.Terms["Options/Speedup1.5"] = "1.5x";
        LocalizationManager.Terms["Options/Speedup2"] = "2x";
        LocalizationManager.Terms["Options/Speedup3"] = "3x";
        LocalizationManager.Terms["Options/SpeedupWarning"] = "3x speed may cause bugs with physics collisions";
        SceneManager.Builders["Battle"] = LoadBattle;

        var root = new GameObject("Game");
        Object.DontDestroyOnLoad(root);
        root.AddComponent<SettingsManager>();
        root.AddComponent<TimescaleManager>();
        Child(root, "Speed Button").AddComponent<PeglinUI.SpeedupIndicator>();

        var menuObject = Child(root, "Options Menu");
        menuObject.SetActive(false);
        var menu = menuObject.AddComponent<OptionsMenu>();
        var list = Child(menuObject, "Options List");
        Row(list, "Music Volume");
        menu.SpeedupControlsOption = Row(list, "Speedup Controls").AddComponent<CarouselOptionsBoolean>();
        menu.SpeedupAmountOption = Row(list, "Speedup Amount").AddComponent<CarouselOptionsFloat>();
        menu.SpeedupAmountOption.FloatValues = new[] { 1.5f, 2f, 3f };
        menu.SpeedupAmountOption.textItems = new[]
        {
            new CarouselTextItem { item = "Options/Speedup1.5", isTranslatable = true },
            new CarouselTextItem { item = "Options/Speedup2", isTranslatable = true },
            new CarouselTextItem { item = "Options/Speedup3", isTranslatable = true },
        };
        menu.SpeedupWarning = Child(list, "Speedup Warning");
        var text = Child(menu.SpeedupWarning, "Text");
        text.AddComponent<TMP_Text>();
        text.AddComponent<Localize>().Term = "Options/SpeedupWarning";
        Row(list, "Screen Shake");
        return root;
    }

    // The orb on its fast path at 100, about to hit a peg, and one of each patched peg.
    private static void LoadBattle()
    {
        var peg = new GameObject("Peg");
        var orbObject = new GameObject("Orb");
        orbObject.AddComponent<Rigidbody2D>().velocity = new Vector2(60f, 80f);
        var orb = orbObject.AddComponent<PachinkoBall>();
        orb.CurrentState = PachinkoBall.FireballState.FastPath;
        orb.pegAhead = peg;
        new GameObject("Slime Peg").AddComponent<SlimeOnlyPeg>();
        new GameObject("Bomb").AddComponent<Bomb>();
        new GameObject("Flickering Peg").AddComponent<Battle.PegBehaviour.FlickeringPeg>();
        new GameObject("Long Peg").AddComponent<LongPeg>();
        new GameObject("Ghost Orb").AddComponent<GhostOrbPachinko>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    // A row of the options list.
    private static GameObject Row(GameObject list, string name)
    {
        var row = Child(list, name);
        row.AddComponent<Selectable>();
        return row;
    }
}
