// Stand-in for the UI-automation library's extensions namespace (see the csproj), which part 275's files import.
// The extensions that they call are declared in the System namespace (System.cs), as the library does
// (part 275 reads them with "using static System.SystemExtensions"); this namespace holds none of them.
namespace UiPath.UIAutomationNext.Extensions
{
    /// <summary>The library's extensions namespace: what 275 calls from it stands in <see cref="System.SystemExtensions"/>.</summary>
    internal static class LibraryExtensions
    {
    }
}
