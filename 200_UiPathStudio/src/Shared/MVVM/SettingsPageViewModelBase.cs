using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Shared.MVVM
{
    /// <summary>
    /// Base of a settings page: its title, icon and view, whether it can be used, and the storing of its values.
    /// </summary>
    public abstract class SettingsPageViewModelBase : NotifyDataErrorInfoImpl, ISettingsPageViewModel
    {
        public abstract string Category { get; }

        public abstract UserControl Control { get; }

        public abstract DrawingBrush IconBrush { get; }

        public abstract bool IsEnabled { get; }

        public abstract string Title { get; }

        /// <summary>A warning shown on the page; null when there is none.</summary>
        public abstract string WarningMessage { get; }

        public abstract Task Apply();

        /// <summary>Shows the page's validation errors; true when it has any.</summary>
        public abstract bool ShowValidationErrors();
    }
}
