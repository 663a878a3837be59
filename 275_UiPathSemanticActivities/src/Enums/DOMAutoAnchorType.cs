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
    Title
}
