/*
 * Holds the display texts for the terminal's tab strip, menus and search bar, each read from a
 * fixed camelCase JSON key by System.Text.Json. The color palette travels with them but is
 * excluded from serialization, so it has to be assigned in code.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace UiPath.Studio.Terminal;

/// <summary>
/// The texts of the terminal's chrome — the strip, the tab menu, the tab context menu, the color picker, the
/// find bar — and its tooltips.
/// </summary>
/// <remarks>
/// Every text defaults to <c>""</c>, so a key missing from the serialized labels renders blank.
/// </remarks>
public sealed record TerminalStripLabels
{
    /// <summary>
    /// JsonPropertyName fixes the wire key apart from the C# name, so renaming a property keeps
    /// existing label files readable. Init-only setters let the deserializer fill values and then
    /// leave the record unchanged.
    /// </summary>
    [JsonPropertyName("newTerminal")] public string NewTerminal { get; init; } = "";
    [JsonPropertyName("selectShell")] public string SelectShell { get; init; } = "";
    [JsonPropertyName("rename")] public string Rename { get; init; } = "";
    [JsonPropertyName("duplicate")] public string Duplicate { get; init; } = "";
    [JsonPropertyName("changeColor")] public string ChangeColor { get; init; } = "";
    [JsonPropertyName("exportText")] public string ExportText { get; init; } = "";
    /// <summary>
    /// Close and CloseTab are separate keys, so the two may carry different wording.
    /// </summary>
    [JsonPropertyName("close")] public string Close { get; init; } = "";
    [JsonPropertyName("closeTab")] public string CloseTab { get; init; } = "";
    [JsonPropertyName("closeTabsRight")] public string CloseTabsRight { get; init; } = "";
    [JsonPropertyName("closeTabsLeft")] public string CloseTabsLeft { get; init; } = "";
    [JsonPropertyName("closeOtherTabs")] public string CloseOtherTabs { get; init; } = "";
    [JsonPropertyName("scrollTabsLeft")] public string ScrollTabsLeft { get; init; } = "";
    [JsonPropertyName("scrollTabsRight")] public string ScrollTabsRight { get; init; } = "";
    [JsonPropertyName("copy")] public string Copy { get; init; } = "";
    [JsonPropertyName("paste")] public string Paste { get; init; } = "";
    [JsonPropertyName("selectAll")] public string SelectAll { get; init; } = "";
    [JsonPropertyName("clear")] public string Clear { get; init; } = "";
    /// <summary>
    /// As a record, two label sets compare equal only when every text and the same Colors list
    /// match, and a with expression can override single texts.
    /// </summary>
    [JsonPropertyName("find")] public string Find { get; init; } = "";
    [JsonPropertyName("findPrevious")] public string FindPrevious { get; init; } = "";
    [JsonPropertyName("findNext")] public string FindNext { get; init; } = "";
    [JsonPropertyName("closeSearch")] public string CloseSearch { get; init; } = "";
    [JsonPropertyName("matchCase")] public string MatchCase { get; init; } = "";
    [JsonPropertyName("wholeWord")] public string WholeWord { get; init; } = "";
    [JsonPropertyName("useRegex")] public string UseRegex { get; init; } = "";
    [JsonPropertyName("noResults")] public string NoResults { get; init; } = "";
    /// <summary>
    /// Kept as one raw string; nothing in this type inserts match numbers into it.
    /// </summary>
    [JsonPropertyName("searchMatchCount")] public string SearchMatchCount { get; init; } = "";
    [JsonPropertyName("openLinkHint")] public string OpenLinkHint { get; init; } = "";
    [JsonPropertyName("attention")] public string Attention { get; init; } = "";
    [JsonPropertyName("activity")] public string Activity { get; init; } = "";

    /// Not serialized with the labels.
    [JsonIgnore]
    public IReadOnlyList<TerminalColorOption> Colors { get; init; } = System.Array.Empty<TerminalColorOption>();
}
