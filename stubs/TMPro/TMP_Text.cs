// Stand-in for TextMeshPro's text component: the text and its wrapping, drawn nowhere. Not
// TextMeshPro: a plain replacement so the plug-in's code runs here.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public bool enableWordWrapping { get; set; }
    }
}
