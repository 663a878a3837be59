/*
 * Minimal feed identity used for matching, made of name and source, plus a settable enabled flag.
 */
namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public interface IFeedBase
    {
        string Name { get; }
        string Source { get; }

        bool IsEnabled { get; set; }
    }
}
