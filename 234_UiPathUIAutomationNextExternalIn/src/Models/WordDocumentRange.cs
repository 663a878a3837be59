/*
 * Holds a Word selection range as a generic document range; the setter lets writes store the range
 * the client returns.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Models;

internal class WordDocumentRange : IDocumentRange
{
    public IWordRange? Range { get; set; }
}
