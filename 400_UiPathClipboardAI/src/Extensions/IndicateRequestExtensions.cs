/*
 * Turns an IndicateRequest's Mode and IsShortcut into named predicates, so callers branch on these
 * instead of comparing modes themselves.
 */
using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Extensions;

internal static class IndicateRequestExtensions
{
    /// <summary>
    /// Default mode splits on how the indication began: a shortcut uses the focused window,
    /// anything else uses the active window (the next method). For Default, exactly one of the two
    /// holds.
    /// </summary>
    public static bool UseFocusedWindow(this IndicateRequest request)
    {
        return request.IsShortcut && request.Mode == IndicateMode.Default;
    }

    public static bool UseActiveWindow(this IndicateRequest request)
    {
        return !request.IsShortcut && request.Mode == IndicateMode.Default;
    }

    public static bool IsExtractData(this IndicateRequest request)
    {
        return request.Mode == IndicateMode.ExtractData;
    }
    
    public static bool IsRegionSelect(this IndicateRequest request)
    {
        return request.Mode == IndicateMode.RegionSelect;
    }

    public static bool UsePreviousDestination(this IndicateRequest request)
    {
        return request.Mode == IndicateMode.PreviousDestination;
    }

    public static bool UseIntegratedDestination(this IndicateRequest request)
    {
        return request.Mode == IndicateMode.IntegratedDestination;
    }

    public static bool IsFromHistory(this IndicateRequest request)
    {
        // Unlike the other predicates, this one tests Mode with an is pattern against
        // HistoryIndicateMode, not with == against a single mode value.
        return request.Mode is HistoryIndicateMode;
    }
}
