/*
 * Factory contract that yields a form client for given lookup folders.
 */
namespace UiPath.OutOfProcessUi.Common.Interface
{
    public interface IOutOfProcessUiCreator
    {
        IOutOfProcessFormClient GetFormClient(string[] additionalLookupFolders);
    }
}
