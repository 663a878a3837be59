/*
 * Indicated data paired with the detection type to run.
 */
namespace UiPath.Semantic.Activities.Models;

internal record DocumentUnderstandingRequest : IndicatedData
{
    public DetectionTypeData Type { get; init; }
}
