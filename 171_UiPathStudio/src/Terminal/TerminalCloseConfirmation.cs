/*
 * Mutable pair of a title, empty by default, and a count.
 */
namespace UiPath.Studio.Terminal
{
    public sealed class TerminalCloseConfirmation
    {
        public string Title { get; set; } = "";

        public int Count { get; set; }

    }
}
