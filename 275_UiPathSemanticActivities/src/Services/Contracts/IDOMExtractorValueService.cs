/*
 * Collects element values across a DOM tree; the call returns nothing.
 */
namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMExtractorValueService
    {
        void CollectValues(DOMTree tree);
    }
}
