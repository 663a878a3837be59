/*
 * A raw element bound to a UI node, carrying attributes, control-specific details (radio group,
 * date/time, click point, framework), an anchor element or anchor text, and an execution priority.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models;

internal class RawUiNodeElement : RawElement, IRawUiNodeElement
{
    #region Implementation of IRawUiNodeElement

    [JsonIgnore] public IUiNodeX Node { get; set; }

    /// <summary>
    /// Starts empty and is filled through AddAttribute.
    /// </summary>
    public Dictionary<string, string> Attributes { get; } = [];

    public RadioButtonGroupInfo RadioButtonsInfo { get; set; }

    public IDateTimeGroupInfo DateTimeGroupInfo { get; set; }

    public IDateTimeInfo DateTimeInfo { get; set; }

    public ClickPointInfo ClickPointInfo { get; set; }

    public DOMFrameworkType FrameworkType { get; set; }

    public IDOMFrameworkInfo FrameworkInfo { get; set; }

    /// <summary>
    /// Executing the highest priority will be done first.
    /// </summary>
    public int ExecutionPriority { get; set; }

    public string TextAnchor { get; set; }

    public RawUiNodeElement Anchor { get; set; }

    public SemanticGroupInfo GroupInfo { get; set; }

    #endregion

    #region Properties

    /// <summary>
    /// The interface exposes the typed Anchor as a plain IRawElement, and this view is kept out of
    /// JSON.
    /// </summary>
    [JsonIgnore] 
    IRawElement IRawElementWithAnchor.Anchor => Anchor;

    #endregion
    #region Public methods

    public void AddAttribute(string name, string value)
    {
        // Blank or whitespace names and values are ignored; a repeated name overwrites the earlier
        // value.
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        this.Attributes[name] = value;
    }

    public override string ToString()
    {
        // Shows the anchor element's text, or TextAnchor when there is no anchor element or its
        // text is null.
        return $"ElementType=[{this.ElementType}], Anchor=[{this.Anchor?.Text ?? this.TextAnchor}], Text=[{this.Text}], Area=[{this.Area}]";
    }

    #endregion
}
