/*
 * Capabilities for structured-to-unstructured matching: there is no destination, mappings come
 * from the source, and two flags depend on IsQueryable.
 */
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;

internal class StructuredToUnstructuredTypeViewModel : ISchemaMatchingTypeViewModel
{
    public SchemaMatchingType Type => SchemaMatchingType.StructuredToUnstructured;
    public bool HasDestination => false;
    public bool CanEditSource => false;
    /// <summary>
    /// A queryable instance lets sources be added or removed but forbids disabling pills; a
    /// non-queryable one does the reverse.
    /// </summary>
    public bool CanAddRemoveSource => IsQueryable;
    public bool GenerateMappingsFromSource => true;
    public bool CanDisablePill => !IsQueryable;
    public bool IsQueryable { get; init; }
}
