/*
 * Holds an automatic DOM anchor: its type, the web element it uses, and display text.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Models;

internal class DOMAutoAnchor
{
    private string _text;

    public string Text
    {
        // Blank or whitespace text falls back to the anchor's valid text, or null without an
        // Anchor.
        get => string.IsNullOrWhiteSpace(_text) ? Anchor?.GetValidText() : _text;
        set => _text = value;
    }

    public WebElementData Anchor { get; set; }

    public DOMAutoAnchorType AnchorType { get; set; }

    public override string ToString() => $"Type={AnchorType}, Text={Text}, Anchor={Anchor}";
}
