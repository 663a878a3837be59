/*
 * Detection input for question answering: the images, and whether the legacy model is used.
 */
namespace UiPath.Semantic.Activities.Models;

internal class QuestionAnswerDetectionData : IDetectionData
{
    public ImageInfo[] Images { get; set; }

    public bool UseLegacyModel { get; init; }
}
