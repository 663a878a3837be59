using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

/// <summary>
/// Where an activity that a tutorial step looks for shows on screen: the visible part of its
/// bounds. None when it is not found or not visible.
/// </summary>
[Serializable]
public sealed class FindActivityResult
{
    public static FindActivityResult None { get; } = new FindActivityResult();

    /// <summary>Where the activity shows on screen; null when it was not found.</summary>
    public Rect? Bounds { get; set; }

}
