/*
 * Group kinds for schema matching, with None meaning no group.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal enum SchemaMatchingGroupType
    {
        None,
        Table,
        DateTime
    }
}
