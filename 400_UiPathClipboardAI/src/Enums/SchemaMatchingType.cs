namespace UiPath.ClipboardAI.Enums;

/// <summary>
/// Sema copy-paste operation types
/// </summary>
internal enum SchemaMatchingType
{
    /// <summary>
    /// Structured to Structured
    /// </summary>
    StructuredToStructured,

    /// <summary>
    /// Unstructured to Structured
    /// </summary>
    UnstructuredToStructured,

    /// <summary>
    /// Unstructured to Unstructured
    /// </summary>
    UnstructuredToUnstructured,

    /// <summary>
    /// Structured to Unstructured
    /// </summary>
    StructuredToUnstructured
}
