using System.Diagnostics.CodeAnalysis;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// A raw element backed by a UI node, carrying radio, click point, date-time and framework
    /// details.
    /// </summary>
    [SuppressMessage("Naming", "CA1716:Identifiers should not match keywords")]
    // IRawUiNodeElement is ambiguous with UiPath.UIAutomationNext.Contracts.IRawElement
    [SuppressMessage("Naming", "CA1711:Identifiers should not have incorrect suffix")]
    internal interface IRawUiNodeElement : IRawElementWithAnchor
    {
        IUiNodeX Node { get; }

        string TextAnchor { get; }

        /// <summary>
        /// Radio group details, filled in only when this element belongs to a radio group.
        /// </summary>
        RadioButtonGroupInfo RadioButtonsInfo { get; }
        ClickPointInfo ClickPointInfo { get; }

        IDateTimeInfo DateTimeInfo { get; }

        IDateTimeGroupInfo DateTimeGroupInfo { get; }

        /// <summary>
        /// DOM framework type
        /// </summary>
        DOMFrameworkType FrameworkType { get; }

        /// <summary>
        /// Framework information
        /// </summary>
        IDOMFrameworkInfo FrameworkInfo { get; }

        /// <summary>The group the element belongs to, highlighted as one; null for an element on its own.</summary>
        SemanticGroupInfo GroupInfo { get; }
    }
}
