namespace UiPath.Semantic.Activities.Enums;

/// <summary>
/// Values are implicit, so inserting a member shifts every later value.
/// </summary>
internal enum DOMAutoAnchorType
{
    LabelFor,
    AriaLabelledBy,
    LabelParent,
    Sibling,
    LabelByPosition,
    Placeholder,
    AriaLabel,
    Self,
    Value,
    Name,
    Framework,
    Title,
    /// <summary>The option's own text labels it (an option of a radio or checkbox group).</summary>
    OptionSelf,
    /// <summary>A label that names the option labels it (an option of a radio or checkbox group).</summary>
    OptionLabelFor
}
