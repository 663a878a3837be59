/*
 * Categories of UI elements, each tied through its attribute to the resource key for its localized
 * display name.
 */
namespace UiPath.CV
{
    public enum UIVisionCategoryType
    {
        /// <summary>
        /// Button is pinned to 0 and the rest count up from it, so Cell is 9. IsCvCategory relies
        /// on this order, and a member inserted before Cell would fall inside its range.
        /// </summary>
        [LocalizedDisplayName(nameof(Resources.TypeButton))]
        Button = 0,

        [LocalizedDisplayName(nameof(Resources.TypeInputBox))]
        InputBox,

        [LocalizedDisplayName(nameof(Resources.TypeCheckBox))]
        CheckBox,

        [LocalizedDisplayName(nameof(Resources.TypeRadioButton))]
        RadioButton,

        [LocalizedDisplayName(nameof(Resources.TypeCloseButton))]
        CloseButton,

        [LocalizedDisplayName(nameof(Resources.TypeMaximizeButton))]
        MaximizeButton,

        [LocalizedDisplayName(nameof(Resources.TypeMinimizeButton))]
        MinimizeButton,

        [LocalizedDisplayName(nameof(Resources.TypeIcon))]
        Icon,

        [LocalizedDisplayName(nameof(Resources.TypeArrowButton))]
        ArrowButton,

        [LocalizedDisplayName(nameof(Resources.TypeCell))]
        Cell,

        /// <summary>
        /// Text, Table and TableCell use resource keys without the Type prefix that the other
        /// members share.
        /// </summary>
        [LocalizedDisplayName(nameof(Resources.Text))]
        Text,

        [LocalizedDisplayName(nameof(Resources.TypeImage))]
        Image,

        [LocalizedDisplayName(nameof(Resources.TypeArea))]
        Area,

        [LocalizedDisplayName(nameof(Resources.TypeAnyText))]
        AnyText,

        [LocalizedDisplayName(nameof(Resources.TypeAnyWordGroup))]
        AnyWordGroup,

        [LocalizedDisplayName(nameof(Resources.TypeAnyIcon))]
        AnyIcon,

        [LocalizedDisplayName(nameof(Resources.Table))]
        Table,

        [LocalizedDisplayName(nameof(Resources.TableCell))]
        TableCell
    }
}
