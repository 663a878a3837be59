namespace UiPath.Core.Activities.Anchor2
{
    /// <summary>
    /// Kinds of UI element that the element detection tells apart.
    /// </summary>
    public enum UIElementType
    {
        None,
        Icon,
        ArrowButton,
        Button,
        CheckBox,
        DropDown,
        InputBox,
        InputBoxPassword,
        RadioButton,
        Text,
        Cell
    }
}
