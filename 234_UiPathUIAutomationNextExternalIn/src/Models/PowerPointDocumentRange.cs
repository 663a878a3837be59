/*
 * Holds a PowerPoint selection range so it can be passed around as a generic document range.
 */
using UiPath.Presentations.Activities.Design.Client.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Models;

internal class PowerPointDocumentRange : IDocumentRange
{
    public IPowerPointRange? Range { get; init; }
}
