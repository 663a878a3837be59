/*
 * Pairs a command handler with whether a value follows it.
 */
using System;

namespace UiPath.ClipboardAI.Services.Contracts
{
    internal record CommandEntryContext
    {
        public Action<string> Handler { get; init; }

        public bool HasParameter { get; init; } = true;
    }
}
