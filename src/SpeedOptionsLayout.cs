using System.Collections.Generic;
using PeglinUI.SettingsMenu;
using PeglinUI.SettingsMenu.Options;
using UnityEngine;
using UnityEngine.UI;

namespace PeglinMaxSpeed
{
    /// <summary>
    /// Puts "Speedup Controls" under "Speedup Amount".
    /// </summary>
    /// <remarks>
    ///     <para>The rows are reordered at runtime, each time the options menu opens.</para>
    ///     <para>Both rows are found through the fields the menu already keeps, and they're only
    ///         moved when they share one parent and each is a single row, so a reorganised menu
    ///         keeps its own layout and nothing else is touched.</para>
    /// </remarks>
    internal static class SpeedOptionsLayout
    {
        /// <summary>
        /// Called on every menu open, so it must be idempotent: when the controls already sit in
        /// the target slot nothing moves and nothing is logged.
        /// </summary>
        internal static void MoveControlsBelowAmount(OptionsMenu menu)
        {
            CarouselOptionsFloat amount = menu.SpeedupAmountOption;
            CarouselOptionsBoolean controls = menu.SpeedupControlsOption;
            if (amount == null || controls == null)
            {
                Plugin.Log.LogWarning("Options menu has no Speedup Amount or Speedup Controls option; their order is unchanged.");
                return;
            }

            // The options may be nested inside wrappers, so the shared ancestor is found first and
            // each option is lifted to the child of it that contains it.
            Transform parent = CommonParent(amount.transform, controls.transform);
            Transform amountRow = parent != null ? ChildOf(parent, amount.transform) : null;
            Transform controlsRow = parent != null ? ChildOf(parent, controls.transform) : null;

            // Equal rows mean both options live inside one child of the common parent, so moving
            // that child would not separate them.
            if (amountRow == null || controlsRow == null || amountRow == controlsRow)
            {
                Plugin.Log.LogWarning("The speedup options aren't in the same list as expected; their order is unchanged.");
                return;
            }

            // A row without a Selectable is taken to be a wrapper holding more than the option,
            // and moving it could drag other rows along.
            if (amountRow.GetComponent<Selectable>() == null || controlsRow.GetComponent<Selectable>() == null)
            {
                Plugin.Log.LogWarning("Speedup Amount and Speedup Controls aren't single rows in one list; their order is unchanged.");
                return;
            }

            // The speedup warning may sit directly below Speedup Amount; the controls then go below it.
            int amountIndex = amountRow.GetSiblingIndex();
            // The warning counts only if it is a direct child of the same parent and sits in the
            // very next slot; anywhere else it is ignored.
            bool warningBelowAmount = IsDirectlyAfter(parent, menu.SpeedupWarning, amountIndex);

            // Example: amount at 3 with the warning at 4 gives a target of 5; without the warning,
            // 4.
            int target = amountIndex + (warningBelowAmount ? 2 : 1);

            // Once the control is pulled out from above, the rows beneath it have shifted up by one.
            if (controlsRow.GetSiblingIndex() < amountIndex)
            {
                // Example: controls at 1, amount at 3, warning at 4: removing index 1 moves amount
                // to 2 and the warning to 3, so the slot after them is 4, not 5.
                target--;
            }

            if (controlsRow.GetSiblingIndex() != target)
            {
                controlsRow.SetSiblingIndex(target);
                ModLog.Info("Speedup Controls moved below Speedup Amount.");
            }
        }

        /// <summary>
        /// Null-safe: a missing warning object just means there is no extra row to skip.
        /// </summary>
        private static bool IsDirectlyAfter(Transform parent, GameObject row, int index)
        {
            return row != null && row.transform.parent == parent && row.transform.GetSiblingIndex() == index + 1;
        }

        /// <summary>
        /// Returns the nearest ancestor shared by both transforms, which may be a or b itself; null
        /// when they are in different hierarchies.
        /// </summary>
        private static Transform CommonParent(Transform a, Transform b)
        {
            HashSet<Transform> chain = new HashSet<Transform>();
            for (Transform t = a; t != null; t = t.parent)
                chain.Add(t);
            for (Transform t = b; t != null; t = t.parent)
                if (chain.Contains(t)) return t;
            return null;
        }

        /// <summary>
        /// Returns the ancestor of child (or child itself) whose parent is parent, or null when
        /// parent is not above child.
        /// </summary>
        private static Transform ChildOf(Transform parent, Transform child)
        {
            Transform t = child;
            while (t != null && t.parent != parent)
                t = t.parent;
            return t != null && t.parent == parent ? t : null;
        }
    }
}
