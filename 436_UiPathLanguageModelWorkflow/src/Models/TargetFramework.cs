using System.ComponentModel;

namespace UiPath.LanguageModel.Workflow.Models;

/// <summary>
/// The Description attribute holds each value's target framework moniker.
/// </summary>
enum TargetFramework
{
    /// <summary>
    /// Corresponds to .NETFramework, Version=v4.7.2
    /// </summary>
    [Description("net472")]
    Legacy = 0,

    /// <summary>
    /// Corresponds to .NET 8, ASP.NET Core and Windows Desktop Apps
    /// </summary>
    [Description("net8.0-windows")]
    Windows = 1,

    /// <summary>
    /// Corresponds to .NET 8
    /// </summary>
    [Description("net8.0")]
    Portable = 2
}
