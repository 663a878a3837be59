/*
 * Kinds of input for unstructured extraction: text, a file or a UI element.
 */
namespace UiPath.Semantic.Activities.Enums;

public enum ExtractUnstructuredDataInputType
{
    Text,
    File,
    UIElement
}
