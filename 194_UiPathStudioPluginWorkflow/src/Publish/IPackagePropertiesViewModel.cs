/*
 * Publish page for package metadata: a name with its history, the latest and the new version,
 * prerelease and template flags, and release notes, with errors reported through IDataErrorInfo.
 */
using System.Collections.ObjectModel;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface IPackagePropertiesViewModel : IBasePublishWizardPageViewModel, System.ComponentModel.IDataErrorInfo
    {
        string PackageName { get; set; }
        ObservableCollection<string> PackageNameHistory { get; }
        string LatestVersion { get; }
        string NewVersion { get; set; }
        bool IsPreRelease { get; set; }
        string ReleaseNotes { get; set; }
        bool IsTemplate { get; set; }
    }
}
