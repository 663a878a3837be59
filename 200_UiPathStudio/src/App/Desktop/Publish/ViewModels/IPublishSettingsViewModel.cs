using System;
using System.ComponentModel;

namespace UiPath.Studio.App.Desktop.Publish.ViewModels
{
    /// <summary>
    /// The settings page of a publish: its values with their errors, and the confirmation.
    /// </summary>
    public interface IPublishSettingsViewModel : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        bool IsValid { get; }

        /// <summary>Checks the signing and records the choices; false when the publish must not go on.</summary>
        bool ConfirmPublish();
    }
}
