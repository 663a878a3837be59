/*
 * A flat per-transaction heatmap row with its measures as ulong and its rating as double. Every
 * field starts at zero or empty, so an unset row is blank rather than null.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.DTOs;

public class SapDataModelLite
{
    public string Transaction { get; set; } = string.Empty;
    public ulong Users { get; set; } = 0;
    public ulong Dialogs { get; set; } = 0;
    public ulong ExecutionTime { get; set; } = 0;
    public ulong DevelopmentObjects { get; set; } = 0;
    public double FinalRating { get; set; } = 0.0;
    public string Activity { get; set; } = string.Empty;
    public string TypeOfActivity { get; set; } = string.Empty;
    public string Module { get; set; } = string.Empty;
}
