namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

/// <summary>An activity property as a tutorial step reads it: its text value and its category.</summary>
[Serializable]
public sealed class PropertyInfo
{
    /// <summary>The computed value when it is plain text; null otherwise.</summary>
    public string ValueText { get; set; }

    /// <summary>The property's category; null when it has none.</summary>
    public string Category { get; set; }
}
