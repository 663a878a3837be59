/*
 * One insight within a report section: a description plus string key/value properties, printed as
 * JSON through BaseDto.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightDto : BaseDto
{
    public string Description { get; set; }

    public Dictionary<string, string> Properties { get; set; }
}
