/*
 * Immutable event payload pairing a title with a block of text; both are fixed once in the
 * constructor.
 */
using System;

namespace UiPath.Studio.Terminal
{
    public sealed class TerminalExportEventArgs : EventArgs
    {
        public TerminalExportEventArgs(string title, string text)
        {
            Title = title;
            Text = text;
        }

        public string Title { get; }

        public string Text { get; }
    }
}
