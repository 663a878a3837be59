using System.Collections.Generic;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels.ObjectBrowser
{
    /// <summary>
    /// One selectable version of an application; the version name and reference are fixed when it
    /// is built.
    /// </summary>
    public class ApplicationVersionViewModel : NotifyPropertyChangedImpl
    {
        private bool _isSelected;

        public ApplicationVersionViewModel(string versionName, string reference)
        {
            Version = versionName;
            Reference = reference;
        }

        public string Reference { get; }

        public string Version { get; }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetIfChanged(value, ref _isSelected);
            }
        }
    }

    /// <summary>
    /// An application with its versions; SelectedVersion is not checked against Versions, and
    /// Versions is kept without being copied.
    /// </summary>
    public class ApplicationViewModel : NotifyPropertyChangedImpl
    {
        private ApplicationVersionViewModel _selectedVersion;

        public ApplicationViewModel(string applicationName, IEnumerable<ApplicationVersionViewModel> versions)
        {
            Versions = versions;
            Name = applicationName;
        }

        public string Name { get; }

        public ApplicationVersionViewModel SelectedVersion
        {
            get
            {
                return _selectedVersion;
            }
            set
            {
                SetIfChanged(value, ref _selectedVersion);
            }
        }

        public IEnumerable<ApplicationVersionViewModel> Versions { get; }
    }
}
