/*
 * An immutable indication request whose Mode is IndicateMode.Default unless it is set.
 */
namespace UiPath.ClipboardAI.Models;

internal record IndicateRequest
{
    public bool IsShortcut { get; init; }
    public bool IsSource { get; init; }
    public IndicateMode Mode { get; init; } = IndicateMode.Default;
}
