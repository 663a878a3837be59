/*
 * Holds fixed layout numbers: the extractors panel animation time, panel widths and heights with
 * and without help, the schema matching window's minimum sizes, a drop-shadow size and a
 * page-range text length cap.
 */
using System.Windows;

using UiPath.Shared.Recorder.Design.Windows;

namespace UiPath.ClipboardAI;

internal static class DesignerSettings
{
    public const int ExtractorsPanelAnimationDuration = 200;

    public const int ExtractorsPanelWidth = 370;

    public const int CopiedDataPanelMinWidth = 380;

    public const int ExtractorsPanelHeight = 1000;

    public const int ExtractorsPanelWithHelpHeight = 1050;

    public const int SchemaMatchingWindowMinHeight = 455;

    public const int SchemaMatchingWindowMinWidth = 1300;

    public const int WindowDropShadowSize = 28;

    public const int PageRangeMaxTextLength = 30;
}
