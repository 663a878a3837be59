/*
 * Carries a single start option: a settable visibility flag.
 */
namespace UiPath.Word.Windows.Utilities.ComApp
{
    internal class WordStartOptions
    {
        public bool Visible { get; set; }
    }
}
