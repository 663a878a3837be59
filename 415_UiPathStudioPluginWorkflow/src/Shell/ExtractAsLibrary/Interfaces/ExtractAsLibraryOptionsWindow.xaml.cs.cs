/*
 * Exposes the extraction options that a dialog view model edits, with property-change
 * notification; the manager reads ExtractOptions after the dialog closes, whatever its result.
 */
using System.ComponentModel;
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces
{
    internal interface IExtractAsLibraryViewModel : INotifyPropertyChanged
    {
        ExtractAsLibraryOptions ExtractOptions { get; }
    }
}
