namespace UiPath.Core
{
    using System;
    using System.Linq;

    /// <summary>
    /// Repairs a stored selector that no longer matches, using an element the user points at, and
    /// saves the repaired selector to the object browser.
    /// </summary>
    public class SelectorImprover
    {
        private const string RepairSelectorMessage = "Selector did not match any current element on the screen.\nWould you like to indicate the element it's supposed to match?";
        private const string RepairSelectorSuccess = "Selector was improved to match the indicated element!";
        private const string RepairSelectorError = "Repair selector unsuccessful.\nDo you want to replace the current selector with the new one?";

        private readonly ISelectorRepair SelectorRepair = new ProbabilisticSelectorRepair();

        /// <summary>
        /// Tries to improve the given selector so that it matches the given element.
        /// </summary>
        /// <param name="with">The node that is the endpoint for the selector.</param>
        /// <param name="from">The selector that is attempted to repair.</param>
        /// <returns>True if the selector was repaired, false otherwise.</returns>
        private bool TryImproveSelector(UiElement with, Selector from)
        {
            try
            {
                var subSelector = from.Clone();
                // The clone is appended under the target's top-level window selector, unless the
                // stored selector is top level itself.
                subSelector.SetIsTopLevel(false);

                Selector partialSelector = from.IsTopLevel() ? new Selector() : with.TopParent(false).Selector;
                partialSelector.Concat(subSelector);

                HierarchyElement[] newSelectorNodes;
                // With a null start, the hierarchy runs from the desktop down to the target, and
                // its first entry is null as the repair expects. The repair changes the tags
                // returned by GetTags, and UpdateSelector then stores the result under the old ID.
                bool success = this.SelectorRepair.TryRepairSelector(null, with, partialSelector.GetTags(), out newSelectorNodes);
                if (success)
                {
                    subSelector.UpdateSelector(from.ToString(SelectorSerializationFlags.ID));
                }
                return success;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Tries to improve the selector that was found by string value search in the object browser.
        /// </summary>
        /// <param name="currentSelectorValue">The serialized selector value to look for in the object browser's selector list and try to improve.</param>
        /// <returns>True if the selector was improved and saved, false otherwise.</returns>
        public static bool AskImproveSelector(string currentSelectorValue)
        {
            try
            {
                //make sure the selector is present within the object browser
                if (!ObjectBrowser.Instance.Contains(currentSelectorValue))
                {
                    return false;
                }

                var currentSelector = ObjectBrowser.Instance.GetSelector(currentSelectorValue);
                // This sets a process-wide default serialization, and it stays set after this
                // method returns.
                Selector.DefaultSerialization = SelectorSerializationFlags.ID;
                //selector was not found on the screen, we need to ask the user to indicate the new element so we find out how to fix it
                var respond = NativeMessageBox.ShowQuestion(RepairSelectorMessage, "Question", null);
                if (!respond)
                {
                    return false;
                }

                var newTarget = UiElement.SelectNode(SelectionType.Node, true);
                if (newTarget == null)
                {
                    return false;
                }

                var success = new SelectorImprover().TryImproveSelector(newTarget, currentSelector);
                if (success)
                {
                    NativeMessageBox.ShowInfo(RepairSelectorSuccess, "Repair Selector Successs", null);
                }
                else
                {
                    var repairRespond = NativeMessageBox.ShowQuestion(RepairSelectorError, "Question", null);
                    if (repairRespond)
                    {
                        var oldValue = currentSelector.ToString(SelectorSerializationFlags.ID);
                        string newValue = newTarget.Selector.ToString(SelectorSerializationFlags.Xml);
                        // For a selector stored relative to a parent, only the part of the new
                        // selector below that parent is kept.
                        if (currentSelector.ParentSelector != null)
                        {
                            newValue = newTarget.Selector.GetPartialSelector(currentSelector.ParentSelector).ToString(SelectorSerializationFlags.Xml);
                        }

                        if (!string.IsNullOrWhiteSpace(newValue))
                        {
                            success = true;
                            // Overwrites the stored selector in place, then re-registers it under
                            // its previous ID value.
                            currentSelector.FromString(SelectorSerializationFlags.Xml, newValue);
                            currentSelector.UpdateSelector(oldValue);
                        }
                    }
                }

                if (success)
                {
                    ObjectBrowser.Instance.Save();
                }

                return success;
            }
            catch { return false; }
        }
    }
}
