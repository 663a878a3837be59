namespace UiPath;

/// <summary>
/// This assembly sees two IsNullOrWhiteSpace extensions of string in namespace System (the UI-automation library's
/// and part 300's), which would make every call ambiguous; declared in namespace UiPath, this one is found first by
/// the files here (the office integrations and the Word library compiled with them).
/// </summary>
internal static class StringExtensions
{
    public static bool IsNullOrWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text);
}
