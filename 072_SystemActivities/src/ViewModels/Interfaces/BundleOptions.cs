/*
 * Bundle name and hash plus an async callback that creates the bundle.
 */
namespace System.Activities.ViewModels.Interfaces;

public record BundleOptions
{
    public string? BundleName { get; init; }

    public string? Hash { get; init; }

    public Func<Task<DesignViewModels.EntitiesBundle?>> CreateBundle { get; init; }
}
