namespace UiPath.ResourceBuilder.Models.Response;

/// <summary>
/// Solution validation result, false by default.
/// </summary>
public class ValidateSolutionDefinitionResponse
{
    /// <summary>
    /// Indicates if validation succeeded or not.
    /// </summary>
    public bool IsValid { get; set; } = false;
}
