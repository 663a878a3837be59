/*
 * Where a schema matching came from, including a cancelled matching; None is zero.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum SchemaMatchingOrigin
{
    None,
    Direct,
    Cached,
    Server,
    User,
    Cancelation
}
