/*
 * Describes a schema matching type through read-only capability flags: destination presence,
 * source editing, adding or removing sources, mapping generation from source, pill disabling and
 * querying.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaMatchingTypeViewModel
    {
        SchemaMatchingType Type { get; }

        bool HasDestination { get; }

        bool CanEditSource { get; }

        bool CanAddRemoveSource { get; }

        bool GenerateMappingsFromSource { get; }

        bool CanDisablePill { get; }

        bool IsQueryable { get; }
    }
}
