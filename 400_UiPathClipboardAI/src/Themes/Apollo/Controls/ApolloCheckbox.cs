using System.Windows.Controls;

namespace UiPath.ClipboardAI.Themes.Apollo.Controls;

/// <summary>
/// The themed check box of the message box window (its "don't show again" option).
/// </summary>
internal class ApolloCheckbox : CheckBox
{
}
