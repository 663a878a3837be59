using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Connection details regarding a DU model.
/// </summary>
internal record DUModel
{
    /// <summary>
    /// Gets the type of the DU Model.
    /// </summary>
    public DetectionType Type { get; init; }

    /// <summary>
    /// Gets the URL used to request the DU Model.
    /// </summary>
    public string Url { get; init; }

    /// <summary>
    /// Gets the Display Name of the selected model
    /// </summary>
    public string DisplayName { get; init; }

    /// <summary>
    /// Gets the unique identifier for the model
    /// </summary>
    public string Id { get; init; }

    /// <summary>
    /// For builtin models, this is the API key of the PHS model
    /// </summary>
    public string ApiKey { get; init; }

    /// <summary>The OCR the model's documents are read with (its address and key).</summary>
    public string OcrUrl { get; init; }

    public string OcrApiKey { get; init; }

    /// <summary>The document understanding project and extractor that the model runs, by id and name.</summary>
    public string ProjectId { get; init; }

    public string ProjectName { get; init; }

    public string ExtractorId { get; init; }

    public string ExtractorName { get; init; }
}
