using System.Collections.Generic;

namespace UiPath.ResourceBuilder.Models.Response;

/// <summary>
/// Export error, optionally scoped to a service and the affected resources.
/// </summary>
public class ResourceExportError
{
    public required string ErrorMessage { get; set; }
    public string? ServiceName { get; set; }
    
    public List<BaseResourceIdentifier>? ResourceIdentifiers { get; set; }
}
