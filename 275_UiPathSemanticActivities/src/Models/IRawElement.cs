/*
 * Minimal view of a detected element, extended for UI nodes and PDF elements through
 * IRawElementWithAnchor: its text, UI element type and rectangular area.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
    // IRawElement is ambiguous with UiPath.UIAutomationNext.Contracts.IRawElement
    [SuppressMessage("Naming", "CA1711:Identifiers should not have incorrect suffix")]
    internal interface IRawElement
    {
        string Text { get; }

        UIElementType ElementType { get; }

        Rectangle Area { get; }
    }
}
