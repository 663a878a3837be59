using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    /// <summary>
    /// A central-repository provider that also deletes and moves its items, so the studio's file
    /// operations can go through it.
    /// </summary>
    public interface ISourceControlProviderWithFileSystem : ICentralRepositorySourceControlProvider, IDeleteItem, IMoveItem
    {
    }
}
