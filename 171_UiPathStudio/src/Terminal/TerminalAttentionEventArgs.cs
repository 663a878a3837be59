/*
 * Immutable event payload that names a terminal by id, carries a title and body text, and flags
 * whether that terminal is the active one and whether the signal was explicit.
 */
using System;

namespace UiPath.Studio.Terminal
{
    public sealed class TerminalAttentionEventArgs : EventArgs
    {
        public TerminalAttentionEventArgs(
            string terminalId,
            string title,
            string body,
            bool isActiveTerminal,
            bool isExplicitSignal)
        {
            TerminalId = terminalId;
            Title = title;
            Body = body;
            IsActiveTerminal = isActiveTerminal;
            IsExplicitSignal = isExplicitSignal;
        }

        public string TerminalId { get; }

        public string Title { get; }

        public string Body { get; }

        public bool IsActiveTerminal { get; }

        public bool IsExplicitSignal { get; }
    }
}
