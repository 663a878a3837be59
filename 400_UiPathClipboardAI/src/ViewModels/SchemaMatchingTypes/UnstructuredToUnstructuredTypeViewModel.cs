/*
 * Fixed capabilities for unstructured-to-unstructured matching: there is no destination, the
 * source is editable and can be added to or removed, mappings come from the source, and pills
 * can't be disabled.
 */
using UiPath.ClipboardAI.Enums;

namespace UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;

internal class UnstructuredToUnstructuredTypeViewModel : ISchemaMatchingTypeViewModel
{
    public SchemaMatchingType Type => SchemaMatchingType.UnstructuredToUnstructured;
    public bool HasDestination => false;
    public bool CanEditSource => true;
    public bool CanAddRemoveSource => true;
    public bool GenerateMappingsFromSource => true;
    public bool CanDisablePill => false;
    public bool IsQueryable => false;
}
