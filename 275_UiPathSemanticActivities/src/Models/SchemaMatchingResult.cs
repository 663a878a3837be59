namespace UiPath.Semantic.Activities.Models;

internal class SchemaMatchingResult
{
    // Here can be used a constructor because it is non mutable class
    public SchemaMatchingResult(SchemaMatching predicted, SchemaMatching userDefined)
    {
        Predicted = predicted;
        UserDefined = userDefined;
    }

    public SchemaMatching Predicted { get; }
    public SchemaMatching UserDefined { get; }

    /// <summary>Whether the user is to confirm the matching (in the mapper) before it is used.</summary>
    public bool IsUserConfirmationRequested { get; init; }
}
