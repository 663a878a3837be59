/*
 * Fixed capabilities for unstructured-to-structured matching: it has a destination and an editable
 * source that can't be added to or removed, pills can be disabled, and it is never queryable.
 */
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;

internal class UnstructuredToStructuredTypeViewModel : ISchemaMatchingTypeViewModel
{
    public SchemaMatchingType Type => SchemaMatchingType.UnstructuredToStructured;
    public bool HasDestination => true;
    public bool CanEditSource => true;
    public bool CanAddRemoveSource => false;
    public bool GenerateMappingsFromSource => false;
    public bool CanDisablePill => true;
    public bool IsQueryable => false;
}
