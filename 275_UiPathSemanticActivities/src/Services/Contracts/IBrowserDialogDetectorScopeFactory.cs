/*
 * Creates a BrowserDialogDetectorScope built from one schema execution request.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IBrowserDialogDetectorScopeFactory
    {
        BrowserDialogDetectorScope CreateScope(ExecuteSchemaRequest request);
    }
}
