/*
 * An element with text, a UI element type, an area and a type source, which can also serve as an
 * auto-anchor text element.
 */
using System.Drawing;
using UiPath.Shared.Anchor2.AutoAnchor.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Models;

internal class RawElement : IRawElement, IAutoAnchorTextElement
{
    #region Implementation of IRawElement

    public string Text { get; set; }
    public UIElementType ElementType { get; set; }

    public Rectangle Area { get; set; }

    public ElementTypeSource ElementTypeSource { get; set; }

    #endregion

    #region Implementation of IAutoAnchorTextElement

    /// <summary>
    /// The auto-anchor view exposes Area as Region and converts ElementType to an auto-anchor type
    /// on every read.
    /// </summary>
    Rectangle IAutoAnchorElement.Region => this.Area;

    AutoAnchorElementType IAutoAnchorElement.ElementType => this.ElementType.ToAutoAnchorElementType();

    #endregion

    #region Implementation of Object

    public override string ToString()
    {
        // Text elements print their text first and leave out the type; other elements print type,
        // area, then text.
        return this.ElementType == UIElementType.Text
            ? $"Text: {this.Text}, Area: {this.Area}"
            : $"Type: {this.ElementType}, Area: {this.Area}, Text: {this.Text}";
    }

    #endregion
}
