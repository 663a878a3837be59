/*
 * Holds process-wide JSON options that can be set only once. After a non-null value is stored,
 * later assignments are ignored without error. Assigning null before that leaves the value unset,
 * so a later assignment still takes effect.
 */
using System.Text.Json;

namespace UiPath.Solutions.Core.Abstractions;

public static class AppJsonSerializerOptions
{
    private static readonly object _lock = new();
    private static JsonSerializerOptions _default;
    private static bool _isInitialized;

    public static JsonSerializerOptions Default
    {
        get => _default;
        set
        {
            lock (_lock)
            {
                if (_isInitialized && _default != null)
                {
                    return;
                }

                _default = value;
                if (value != null)
                {
                    _isInitialized = true;
                }
            }
        }
    }
}
