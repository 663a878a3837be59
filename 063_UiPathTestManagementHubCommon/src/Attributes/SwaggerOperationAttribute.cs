/*
 * Method attribute carrying a Swagger summary, description and deprecation flag; omitted arguments
 * give empty strings and false, and private setters fix the values at construction.
 */
namespace UiPath.TestManagementHub.Common.Attributes;

using System;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
public class SwaggerOperationAttribute : Attribute
{
    public SwaggerOperationAttribute(string summary = "", string description = "", bool isDeprecated = false)
    {
        this.Summary = summary;
        this.Description = description;
        this.IsDeprecated = isDeprecated;
    }

    public string Summary { get; private set; }

    public string Description { get; private set; }

    public bool IsDeprecated { get; private set; }
}
