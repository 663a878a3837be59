using System;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows;

/// <summary>
/// A property as the modern properties panel shows it; matched against a design property by
/// name, visibility, principal flag and type.
/// </summary>
public class ModernPropertyViewModel
{
    public string Name { get; set; }
    public bool IsVisible { get; set; }
    public bool IsPrincipal { get; set; }
    public Type Type { get; set; }
}
