/*
 * Marker with no data that flags a property as searchable.
 */
namespace UiPath.TestManagementHub.Common.Domain
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SearchablePropertyAttribute : SearchableBaseAttribute
    {
    }
}
