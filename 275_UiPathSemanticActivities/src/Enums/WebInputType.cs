/*
 * Kinds of web text input; Invalid is zero, so a default value reads as Invalid.
 */
namespace UiPath.Semantic.Activities.Enums;

public enum WebInputType
{
    Invalid,
    TextArea,
    Input,
    ContentEditable
}
