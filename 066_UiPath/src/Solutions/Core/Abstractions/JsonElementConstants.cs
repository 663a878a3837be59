/*
 * Provides a reusable JsonElement holding JSON null, created once when the type initializes.
 */
namespace UiPath.Solutions.Core.Abstractions;

using System.Text.Json;

public class JsonElementConstants
{
    private static readonly JsonElement _nullValue = JsonSerializer.SerializeToElement<object>(null);
    public static JsonElement Null => _nullValue;
}
