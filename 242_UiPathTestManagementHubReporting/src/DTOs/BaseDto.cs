/*
 * Base for DTOs whose ToString returns their JSON form through Json.NET's JsonConvert.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public abstract class BaseDto
{
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
