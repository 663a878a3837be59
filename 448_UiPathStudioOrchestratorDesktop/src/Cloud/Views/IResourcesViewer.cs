/*
 * Tool window contract for the resources viewer. It exposes the cloud view model on which the
 * resources UI service attaches drag handlers.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    public interface IResourcesViewer : IToolWindow
    {
        ICloudViewModel ViewModel { get; }
    }
}
