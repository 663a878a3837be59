namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// What the activities panel shows and how it groups and searches them. Two options with the same
/// values are equal, so setting equal options changes nothing.
/// </summary>
public sealed record ToolboxViewOptions
{
    public bool ShowActivities { get; set; }

    public bool ShowTriggers { get; set; }

    public bool ShowDiscovered { get; set; }

    public bool GroupByPackage { get; set; }

    public bool ShowCategories { get; set; }

    public bool SearchByDescription { get; set; }

    public bool ShowDeveloper { get; set; }
}
