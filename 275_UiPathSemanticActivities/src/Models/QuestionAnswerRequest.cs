namespace UiPath.Semantic.Activities.Models;

/// <summary>
///     Contains settings for the QuestionAnswer UI Automation API technology.
/// </summary>
internal record QuestionAnswerRequest : IndicatedData
{
    /// <summary>
    /// If true the old Natural Language for Document Understanding activities will use the old model
    /// </summary>
    public bool UseLegacyModel
    { get; init; }
}
