// Stand-in for the UI-automation library's general extensions (see the csproj): the ones that part 275 calls.
using System.Diagnostics;

namespace UiPath.UIAutomationNext.Extensions
{
    /// <summary>The library's extensions of its own types.</summary>
    internal static class LibraryExtensions
    {
    }
}
