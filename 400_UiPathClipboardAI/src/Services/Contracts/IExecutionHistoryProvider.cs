using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Interface for managing schema matching history.
/// </summary>
internal interface IExecutionHistoryProvider
{
    /// <summary>
    /// Adds the specified schema matching to the history.
    /// </summary>
    /// <param name="matching">The schema matching to add.</param>
    void Add(SchemaMatching matching);

    /// <summary>
    /// Clears all items from the history.
    /// </summary>
    void Clear();

    /// <summary>
    /// Returns the last schema matching in the history or null if the history is empty.
    /// </summary>
    /// <returns>The last schema matching or null.</returns>
    SchemaMatching? LastOrDefault();
}
