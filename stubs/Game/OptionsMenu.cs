// Stand-in for the game's options menu and its carousels: written from what the plug-in reads
// and patches, not the game's code. A plain replacement so the plug-in runs here.
using System;
using UnityEngine;

namespace PeglinUI.SettingsMenu
{
    using Options;

    public class OptionsMenu : MonoBehaviour
    {
        public CarouselOptionsFloat SpeedupAmountOption;
        public CarouselOptionsBoolean SpeedupControlsOption;
        public GameObject SpeedupWarning;

        // The game warns about physics bugs from 3x up.
        private const float WarnedSpeed = 3f;

        private void OnEnable()
        {
            float level = SettingsManager.Instance.SpeedupLevel;
            SpeedupAmountOption.currentIndex = Math.Max(0, Array.IndexOf(SpeedupAmountOption.FloatValues, level));
            SpeedupWarning.SetActive(level >= WarnedSpeed);
        }

        public void ApplySpeedupAmount()
        {
            float level = SpeedupAmountOption.FloatValues[SpeedupAmountOption.currentIndex];
            SettingsManager.Instance.SpeedupLevel = level;
            if (TimescaleManager.Instance.isSpedUp)
                Time.timeScale = level;
            SpeedupWarning.SetActive(level >= WarnedSpeed);
        }
    }
}

namespace PeglinUI.SettingsMenu.Options
{
    public class CarouselTextItem
    {
        public string item;
        public bool isTranslatable;
    }

    public class CarouselOptionsFloat : MonoBehaviour
    {
        public float[] FloatValues;
        public CarouselTextItem[] textItems;
        public int currentIndex;
    }

    public class CarouselOptionsBoolean : MonoBehaviour
    {
    }
}
