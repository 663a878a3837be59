/*
 * Exception thrown when a workflow file still holds unresolved activities at save time; the
 * message joins the file path and every id reference, and both stay readable as properties.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Workflow.Operations.Serializer.Services;

public sealed class UnresolvedActivitiesSaveException : Exception
{
    public UnresolvedActivitiesSaveException(string filePath, IReadOnlyList<string> unresolvedIdRefs)
        : base(BuildMessage(filePath, unresolvedIdRefs))
    {
        FilePath = filePath;
        UnresolvedIdRefs = unresolvedIdRefs;
    }

    public string FilePath { get; }
    public IReadOnlyList<string> UnresolvedIdRefs { get; }

    /// <summary>
    /// An empty reference list yields empty parentheses in the message.
    /// </summary>
    private static string BuildMessage(string filePath, IReadOnlyList<string> unresolvedIdRefs)
    {
        return
            $"Cannot save '{filePath}': contains unresolved activities ({string.Join(", ", unresolvedIdRefs)}). " +
            "Install the missing packages or remove the broken activities before saving.";
    }
}
