using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using UiPath.Core;

namespace UiPath.Core.Activities.Design.Helpers
{
    /// <summary>
    /// Where a target activity sits in the designer's tree: the container activity around it (an
    /// activity with a body of UI actions, such as a window, browser or element scope) and its
    /// selector, the anchor action slot, and the display name taken from a picked element.
    /// </summary>
    internal static class TargetHelper
    {
        /// <summary>The nearest ancestor whose activity is a container; null when there is none.</summary>
        public static ModelItem GetParentContainer(ModelItem modelItem)
        {
            for (var parent = modelItem?.Parent; parent != null; parent = parent.Parent)
            {
                if (typeof(IContainerActivity).IsAssignableFrom(parent.ItemType))
                {
                    return parent;
                }
            }
            return null;
        }

        public static bool IsInContainer(ModelItem modelItem)
        {
            return GetParentContainer(modelItem) != null;
        }

        /// <summary>
        /// The literal selector of the nearest container (its own Selector, else its Target's); null when the container
        /// has none or its selector is an expression.
        /// </summary>
        public static string GetParentSelector(ModelItem modelItem)
        {
            var container = GetParentContainer(modelItem);
            if (container == null)
            {
                return null;
            }
            var selectorOwner = container;
            if (container.Properties.Find("Selector") == null && container.Properties.Find("Target") != null)
            {
                selectorOwner = container.Properties["Target"].Value;
            }
            var selector = selectorOwner?.Properties.Find("Selector")?.ComputedValue as InArgument<string>;
            return (selector?.Expression as Literal<string>)?.Value;
        }

        /// <summary>True for the action that an anchor activity runs on the element found next to its anchor.</summary>
        public static bool IsAnchorAction(ModelItem modelItem)
        {
            for (var parent = modelItem?.Parent; parent != null; parent = parent.Parent)
            {
                if (typeof(AnchorBase).IsAssignableFrom(parent.ItemType))
                {
                    var action = parent.Properties["Action"].Value;
                    return action != null && IsDescendant(modelItem, action);
                }
            }
            return false;
        }

        /// <summary>
        /// Names the activity after the picked element: "Display name 'element name'", where the element's name is its
        /// accessible name, else its name attribute; the name part replaces one written before.
        /// </summary>
        public static void UpdateDisplayName(ModelItem modelItem, UiElement node)
        {
            var displayName = modelItem?.Properties.Find("DisplayName");
            if (displayName == null || node == null)
            {
                return;
            }
            var elementName = node.Get("aaname", false) as string;
            if (string.IsNullOrWhiteSpace(elementName))
            {
                elementName = node.Get("name", false) as string;
            }
            if (string.IsNullOrWhiteSpace(elementName))
            {
                return;
            }
            var current = displayName.ComputedValue as string ?? string.Empty;
            var quote = current.IndexOf(" '");
            var baseName = quote > 0 ? current.Substring(0, quote) : current;
            displayName.SetValue($"{baseName} '{elementName.Trim()}'");
        }

        static bool IsDescendant(ModelItem item, ModelItem ancestor)
        {
            for (var current = item; current != null; current = current.Parent)
            {
                if (current == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
