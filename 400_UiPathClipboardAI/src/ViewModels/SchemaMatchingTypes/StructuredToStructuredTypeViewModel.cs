/*
 * Fixed capabilities for structured-to-structured matching: it has a destination, the source can't
 * be edited, added to or removed, and pills can be disabled.
 */
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;

internal class StructuredToStructuredTypeViewModel : ISchemaMatchingTypeViewModel
{
    public SchemaMatchingType Type => SchemaMatchingType.StructuredToStructured;
    public bool HasDestination => true;
    public bool CanEditSource => false;
    public bool CanAddRemoveSource => false;
    public bool GenerateMappingsFromSource => false;
    public bool CanDisablePill => true;
    /// <summary>
    /// Only this flag is settable, and only at initialization; it defaults to false.
    /// </summary>
    public bool IsQueryable { get; init; } = false;
}
