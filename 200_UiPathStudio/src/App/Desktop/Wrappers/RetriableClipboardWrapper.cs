using System.Windows;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Wrappers
{
    /// <summary>
    /// <see cref="RetriableClipboard"/> as a service, for the callers that are handed the clipboard.
    /// </summary>
    public class RetriableClipboardWrapper : IRetriableClipboard
    {
        public void SetDataObject(object data) => RetriableClipboard.SetDataObject(data, false);

        public IDataObject GetDataObject() => RetriableClipboard.GetDataObject();
    }
}
