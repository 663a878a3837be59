/*
 * Byte-backed states of a documentation search: answered, unanswered, loading, loaded.
 */
namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;

internal enum SearchState : byte
{
    Answered,
    NotAnswered,
    Loading,
    Loaded
}
