/*
 * Tool window contract that exposes the cloud view model, hides the base ViewModel member, and
 * notifies property changes.
 */
using System.ComponentModel;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    public interface IResourcesViewer : IToolWindow, INotifyPropertyChanged
    {
        new ICloudViewModel ViewModel { get; }
    }
}
