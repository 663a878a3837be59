using System.Windows.Controls;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

/// <summary>
/// The scrolling list of the schema matching window's entries (destination field, matched source value); the
/// window grows itself to the list's scroll height.
/// </summary>
internal class MatchingEntriesList : ListBox
{
}
