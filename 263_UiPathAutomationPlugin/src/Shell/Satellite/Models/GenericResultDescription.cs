/*
 * Carries the error message and stack trace text returned when an invoked command fails.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Shell.Satellite.Models;

[ExcludeFromCodeCoverage]
public sealed class GenericResultDescription
{
    public string ErrorMessage { get; set; }
    
    public string ErrorDetails { get; set; }
}
