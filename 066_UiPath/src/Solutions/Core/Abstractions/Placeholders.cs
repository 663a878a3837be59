/*
 * Exposes one shared, read-only string made of ten bullet characters.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class Placeholders
{
    public static readonly string SecretValue = new('•', 10);
}
