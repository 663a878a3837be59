/*
 * Feedback ratings: none, negative, neutral or positive, in that order.
 */
namespace UiPath.ClipboardAI.Enums;

internal enum FeedbackType
{
    None,
    Negative,
    Neutral,
    Positive,
}
