namespace System.Activities.ViewModels.Interfaces;

/// <summary>
/// An information object for trigger designer state capturing.
/// </summary>
public class TriggerStateData
{
    /// <summary>
    /// Kept as free text; no values are checked here.
    /// </summary>
    public string CapabilityStatus { get; set; }
}
