/*
 * Shared constants: an image viewer animation time, hide and feedback-window timeouts stored as
 * doubles, switches for mapper resize and the tutorial, a tutorial view count, two section name
 * strings, a query debounce time and the feedback text length cap.
 */
using System.Windows;

using UiPath.Shared.Recorder.Design.Windows;

namespace UiPath.ClipboardAI;

internal static class SemaConstants
{
    public const int DefaultImageViewerAnimationMilliseconds = 1000;

    internal const double DefaultHideWindowTimeout = 3.5;

    internal const double DefaultHideCopiedSuccessfullyTimeout = 1;

    internal const double DefaultForceCloseFeedbackWindowTimeout = 0.7;

    internal const bool EnableMapperFullResize = true;

    public const bool TutorialEnableExplainApp = true;

    public const int TutorialViewCount = 2;

    public const string Transformations = "Transformations";

    public const string Extractors = "Extractors";

    public const int QueryDebounceTimeMilliseconds = 500;

    public const int FeedbackTextMaxLength = 2000;
}
