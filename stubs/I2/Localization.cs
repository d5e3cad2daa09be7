// Stand-in for I2 Localization: terms translated from the stand-in game's own table, and the
// component that writes its term's translation into its text. Not I2: a plain replacement.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // Filled by the stand-in game with its terms in the one language it has.
        internal static readonly Dictionary<string, string> Terms = new Dictionary<string, string>();

        // An unknown term translates to nothing, as in I2.
        public static string GetTranslation(string Term) => Terms.TryGetValue(Term, out var text) ? text : "";
    }

    public class Localize : MonoBehaviour
    {
        internal string Term;

        private void OnEnable()
        {
            var label = GetComponent<TMP_Text>();
            if (label != null)
                label.text = LocalizationManager.GetTranslation(Term);
        }
    }
}
