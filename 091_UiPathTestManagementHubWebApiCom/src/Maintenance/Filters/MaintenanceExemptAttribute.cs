using System;

namespace UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;

/// <summary>
/// Use to bypass maintenance mode for specific action methods/controllers. Bypasses all HTTP verbs if not specified.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
public class MaintenanceExemptAttribute : Attribute
{
    /// <summary>
    /// Verbs are matched by substring, so the default list covers only these five.
    /// </summary>
    public string HttpVerbs { get; set; } = "GET,POST,PUT,PATCH,DELETE";
}
