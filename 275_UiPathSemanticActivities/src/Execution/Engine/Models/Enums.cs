/*
 * Form field kinds and input kinds, marked TypedBagJsonSerialized under the names ElementType and
 * InputType.
 */
using UiPath.Semantic.Activities.Collection;

namespace UiPath.Semantic.Activities.Execution.Engine.Models;

[TypedBagJsonSerialized("ElementType")]
internal enum FormElementType
{
    Input,
    Checkbox,
    RadioButton,
    Dropdown,
    Datepicker
}

[TypedBagJsonSerialized("InputType")]
internal enum FormInputType
{
    Unknown,
    Standard,
    Autocomplete
}
