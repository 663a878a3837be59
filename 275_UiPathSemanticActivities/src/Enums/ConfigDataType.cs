/*
 * Kinds of stored configuration data: extract-data settings or table targets.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum ConfigDataType
{
    ExtractData,
    TableTarget
}
