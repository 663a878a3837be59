/*
 * A check-in args factory that carries a settable string array of files.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IFileListCheckInArgsFactory : ICheckInArgsFactory
    {
        string[] Files { get; set; }
    }
}
