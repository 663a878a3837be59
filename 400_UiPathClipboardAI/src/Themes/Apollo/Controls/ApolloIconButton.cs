using System.Windows.Controls;

namespace UiPath.ClipboardAI.Themes.Apollo.Controls;

/// <summary>
/// A button that shows an icon; the ribbon steps and the transformation editor test for it by type.
/// </summary>
internal class ApolloIconButton : Button
{
}
