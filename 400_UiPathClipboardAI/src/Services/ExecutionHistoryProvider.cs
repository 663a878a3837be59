/*
 * Keeps schema matchings in a last-in, first-out stack, so the most recent one can be read back
 * without removing it.
 */
using System.Collections.Generic;
using System.Linq;

using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services;

internal class ExecutionHistoryProvider : IExecutionHistoryProvider
{
    private readonly Stack<SchemaMatching> _history = new Stack<SchemaMatching>();

    public void Add(SchemaMatching matching)
    {
        // Null matchings are ignored, so LastOrDefault returns null only when the history is
        // empty.
        if (matching == null)
        {
            return;
        }

        _history.Push(matching);
    }

    public SchemaMatching LastOrDefault() => _history.Any() ? _history.Peek() : null;

    public void Clear() => _history.Clear();
}
