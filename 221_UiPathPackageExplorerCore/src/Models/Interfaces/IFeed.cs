/*
 * Full feed model that adds to the base identity the classification flags used for ranking and
 * editing, plus the credential used to access it.
 */
namespace UiPath.PackageExplorer.Core.Models.Interfaces
{
    public interface IFeed : IFeedBase, IFeedCore
    {
        bool IsTemporary { get; }
        bool IsMachineWide { get; }
        bool IsGoverned { get; }
        bool IsEditable { get; }
        bool IsUserDefined { get; }
        UiPath.Studio.Contracts.ICredential Credential { get; }
    }
}
