/*
 * Describes messages for the ribbon's dynamic island, together with event args that carry one or
 * more of them plus a single result that a handler can report back.
 */
using System;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;

internal record RibbonDynamicIslandRequest
{
    public RibbonDynamicIslandIcon IconType { get; init; }

    public string Message { get; init; }

    public int Timeout { get; init; }
}

internal class RibbonDynamicIslandRequestEventArgs : EventArgs
{
    /// <summary>
    /// Zero is the "no result yet" marker, which is why a result must be nonzero.
    /// </summary>
    private uint _result;

    public RibbonDynamicIslandRequestEventArgs(RibbonDynamicIslandRequest request)
        : this([request])
    { }

    public RibbonDynamicIslandRequestEventArgs(RibbonDynamicIslandRequest[] requests)
    {
        Requests = requests;
    }

    public RibbonDynamicIslandRequest[] Requests { get; }

    public bool IsCompleted => _result != default;

    /// <summary>
    /// A result can be set only once. Passing zero throws ArgumentOutOfRangeException, and a second
    /// call throws InvalidOperationException.
    /// </summary>
    public void SetResult(uint result)
    {
        if (result == default)
        {
            throw new ArgumentOutOfRangeException(nameof(result), "Result must be a positive integer greater than 0");
        }

        if (IsCompleted)
        {
            throw new InvalidOperationException("Result was already set");
        }

        _result = result;
    }

    /// <summary>
    /// Callers should check IsCompleted first, because reading before any SetResult throws.
    /// </summary>
    public uint GetResult()
    {
        if (!IsCompleted)
        {
            throw new InvalidOperationException("Could not request result if the operation is not completed.");
        }

        return _result;
    }
}
