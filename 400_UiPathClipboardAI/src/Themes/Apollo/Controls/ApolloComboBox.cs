using System.Windows.Controls;

namespace UiPath.ClipboardAI.Themes.Apollo.Controls;

/// <summary>
/// The themed combo box of the detection type window.
/// </summary>
internal class ApolloComboBox : ComboBox
{
}
