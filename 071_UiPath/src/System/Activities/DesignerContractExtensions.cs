/*
 * Adds an EditingContext extension that builds a new DesignerContract from that context and a
 * feature name.
 */
using UiPath.Shared.Contracts;

using System.Activities.Presentation;

namespace System.Activities;

internal static class DesignerContractExtensions
{
    internal static DesignerContract DesignerContract(this EditingContext ctx, string featureName)
    {
        return new DesignerContract(ctx, featureName);
    }
}
