/*
 * Collects date-time groups in a DOM tree; it returns nothing.
 */
namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMDateGroupService
    {
        void CollectDateTimeGroups(DOMTree tree);
    }
}
