using System.Windows;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The clipboard as a service: each access is tried again while another program holds the clipboard open.
    /// </summary>
    public interface IRetriableClipboard
    {
        void SetDataObject(object data);

        IDataObject GetDataObject();
    }
}
