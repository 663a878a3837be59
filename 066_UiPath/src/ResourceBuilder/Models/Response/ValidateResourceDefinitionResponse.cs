namespace UiPath.ResourceBuilder.Models.Response;

/// <summary>
/// Resource definition validation result, false by default.
/// </summary>
public class ValidateResourceDefinitionResponse
{
    /// <summary>
    /// Indicates if validation succeeded or not.
    /// </summary>
    public bool IsValid { get; set; } = false;
}
