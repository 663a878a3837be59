/*
 * Highlight switches: one master switch and four switches by kind, all on by default.
 */
namespace UiPath.Semantic.Activities.Models;

internal class HighlightSettings
{
    public bool Enabled { get; set; } = true;
    public bool Targets { get; set; } = true;
    public bool Texts { get; set; } = true;
    public bool Containers { get; set; } = true;
    public bool ElementType { get; set; } = true;
}
