/*
 * Marker subclass of FlatExpressionToken that adds no members.
 */
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Excel.Activities.Design.Business.ProjectResources
{
    internal class ResourceFlatExpressionToken : FlatExpressionToken
    {
    }
}
