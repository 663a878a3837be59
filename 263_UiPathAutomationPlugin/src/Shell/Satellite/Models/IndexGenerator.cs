/*
 * Hands out sequential integers, starting at zero, one per call.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Automation.Plugin.Shell.Satellite.Models;

[ExcludeFromCodeCoverage]
public sealed class IndexGenerator
{
    /// <summary>
    /// Each call returns the current count and then increments it, so a fresh instance yields 0, 1,
    /// 2 and so on.
    /// </summary>
    private int _index;
    public int GetIndex()
    {
        return _index++;
    }
}
