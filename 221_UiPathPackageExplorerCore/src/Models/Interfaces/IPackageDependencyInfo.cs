/*
 * A package dependency: its id and its version bounds, kept as plain strings.
 */
namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public interface IPackageDependencyInfo
    {
        string Id { get; }

        string MinVersion { get; }

        string MaxVersion { get; }
    }
}
