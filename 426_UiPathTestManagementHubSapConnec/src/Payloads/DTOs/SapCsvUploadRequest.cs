using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;

/// <summary>
/// Upload CSV Request.
/// </summary>
public class SapCsvUploadRequest
{
    /// <summary>
    /// Connection name.
    /// </summary>
    [FromForm(Name = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Connection description.
    /// </summary>
    [FromForm(Name = "description")]
    public string Description { get; set; }

    /// <summary>
    /// CSV file.
    /// </summary>
    [FromForm(Name = "file")]
    public IFormFile File { get; set; }

    /// <summary>
    /// Project id.
    /// </summary>
    [FromForm(Name = "projectId")]
    public Guid ProjectId { get; set; }
}
