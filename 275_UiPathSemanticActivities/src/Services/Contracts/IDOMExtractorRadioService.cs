/*
 * Collects radio button groups from a DOM tree; it returns nothing.
 */
namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMExtractorRadioService
    {
        void CollectRadioButtonGroups(DOMTree tree);
    }
}
