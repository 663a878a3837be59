/*
 * NSwag operation processor that documents an optional folder id header on operations whose method
 * or declaring class carries the require-organization-unit attribute.
 */
using System.Linq;
using NSwag;
using NSwag.Generation.Processors;
using NSwag.Generation.Processors.Contexts;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.Web.Common.NSwag;

namespace UiPath.Orchestrator.Web.NSwag.Processors;

public class AddOrganizationUnitHeaderParameterOperationProcessor : IOperationProcessor
{
    public bool Process(OperationProcessorContext context)
    {
        if (!context.MethodInfo.GetCustomAttributes(typeof(RequireOrganizationUnitAttribute), inherit: true).Any() &&
            !context.MethodInfo.DeclaringType!.GetCustomAttributes(typeof(RequireOrganizationUnitAttribute), inherit: true).Any())
        {
            // Returning true keeps the operation in the document, left unchanged when neither has
            // the attribute.
            return true;
        }

        var operation = context.OperationDescription.Operation;

        // Appended after the existing parameters; with two already present, its position is 3.
        operation.Parameters.Add(new OpenApiParameter
        {
            Name = "X-UIPATH-OrganizationUnitId",
            Kind = OpenApiParameterKind.Header,
            CustomSchema = context.GenerateSchema(typeof(long)),
            Description = "Folder/OrganizationUnit Id",
            IsRequired = false,
            AllowEmptyValue = true,
            Position = operation.Parameters.Count + 1
        });

        return true;
    }
}
