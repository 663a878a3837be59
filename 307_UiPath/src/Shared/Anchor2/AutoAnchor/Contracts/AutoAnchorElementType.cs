/*
 * The kinds an auto anchor element can have, numbered from 0 to 10, with None as 0.
 */
namespace UiPath.Shared.Anchor2.AutoAnchor.Contracts
{
    public enum AutoAnchorElementType
    {
        None = 0,
        AnyText = 1,
        AnyWordGroup = 2,
        ArrowButton = 3,
        Button = 4,
        CheckBox = 5,
        Icon = 6,
        InputBox = 7,
        RadioButton = 8,
        Text = 9,
        Cell = 10
    }
}
