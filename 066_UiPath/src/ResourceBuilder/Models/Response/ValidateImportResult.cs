/*
 * Import validation outcome. IsValid stays false until it is set.
 */
using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.Response;

public class ValidateImportResult
{
    public bool IsValid { get; set; } = false;
}
