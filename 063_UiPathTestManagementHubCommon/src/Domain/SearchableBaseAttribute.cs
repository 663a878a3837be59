/*
 * Abstract shared base for the searchable attributes; only its subclasses can be created.
 */
namespace UiPath.TestManagementHub.Common.Domain
{
    public abstract class SearchableBaseAttribute : Attribute
    {
        protected SearchableBaseAttribute()
        {
        }
    }
}
