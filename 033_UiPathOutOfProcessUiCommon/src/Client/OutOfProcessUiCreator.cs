/*
 * Creates form clients by delegating to OutOfProcessUiClient, which starts a new host process per
 * call.
 */
using UiPath.OutOfProcessUi.Common.Interface;

namespace UiPath.OutOfProcessUi.Common.Client
{
    public class OutOfProcessUiCreator : IOutOfProcessUiCreator
    {
        public IOutOfProcessFormClient GetFormClient(string[] additionalLookupFolders)
        {
            return OutOfProcessUiClient.CreateFormClientInstance(additionalLookupFolders);
        }
    }
}
