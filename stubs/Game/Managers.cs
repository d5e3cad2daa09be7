// Stand-in for the game's speed settings and speedup handling: written from what the plug-in
// reads and patches, not the game's code. A plain replacement so the plug-in runs here.
using System;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance;
    public static Action OnSettingsChangedEvent;

    public float SpeedupLevel;
    public bool SpeedupToggle;
    private float _lastSpeedupLevel;
    private bool _lastSpeedupToggle;

    private void Awake()
    {
        Instance = this;
        SpeedupLevel = PlayerPrefs.GetFloat("SpeedupLevel", 2f);
        _lastSpeedupLevel = SpeedupLevel;
        SpeedupToggle = PlayerPrefs.GetInt("SpeedupToggle", 1) == 1;
        _lastSpeedupToggle = SpeedupToggle;
    }

    // A changed setting is saved on the next frame.
    private void Update()
    {
        if (SpeedupLevel != _lastSpeedupLevel)
        {
            _lastSpeedupLevel = SpeedupLevel;
            PlayerPrefs.SetFloat("SpeedupLevel", SpeedupLevel);
            PlayerPrefs.Save();
        }
        if (SpeedupToggle != _lastSpeedupToggle)
        {
            _lastSpeedupToggle = SpeedupToggle;
            PlayerPrefs.SetInt("SpeedupToggle", SpeedupToggle ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}

public class TimescaleManager : MonoBehaviour
{
    // Rewired's id for the Speedup action.
    private const int SpeedupAction = 24;

    public static TimescaleManager Instance;

    public bool isSpedUp { get; set; }

    private Player _player;
    // Nothing in the stand-in game blocks toggling.
    private bool _speedupToggleBlocked = false;

    private void Awake()
    {
        Instance = this;
        _player = ReInput.GetPlayer(0);
        SceneManager.sceneLoaded += HandleSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= HandleSceneLoaded;
    }

    // Toggle mode flips the speedup on each press; hold mode speeds up while the key is held.
    private void Update()
    {
        if (_speedupToggleBlocked || PauseMenu.Paused || _player == null)
            return;
        if (SettingsManager.Instance.SpeedupToggle)
        {
            if (_player.GetButtonDown(SpeedupAction))
                ToggleSpeedup();
        }
        else if (_player.GetButton(SpeedupAction) != isSpedUp)
            SetSpedUp(!isSpedUp);
    }

    internal void ToggleSpeedup()
    {
        if (!_speedupToggleBlocked && !PauseMenu.Paused)
            SetSpedUp(!isSpedUp);
    }

    private void SetSpedUp(bool spedUp)
    {
        isSpedUp = spedUp;
        Time.timeScale = spedUp ? SettingsManager.Instance.SpeedupLevel : 1f;
    }

    // Every scene starts at 1x.
    private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SetSpedUp(false);
    }
}

public static class PauseMenu
{
    public static bool Paused;
}

namespace PeglinUI
{
    // The speed button.
    public class SpeedupIndicator : MonoBehaviour
    {
        public void ToggleSpeedup()
        {
            TimescaleManager.Instance.ToggleSpeedup();
        }
    }
}
