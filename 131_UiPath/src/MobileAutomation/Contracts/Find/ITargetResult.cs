using System.Drawing;
using UiPath.MobileAutomation.Models.Selectors;

namespace UiPath.MobileAutomation.Contracts.Find
{
    /// <summary>
    /// One element found for a target: its selector, its node and its bounds.
    /// </summary>
    public interface ITargetResult
    {
        SelectorModel Selector { get; }

        IUiNodeMobile UiNode { get; }

        RectangleF? Rectangle { get; }
    }
}
