/*
 * Holds the display data for one selectable button in the onboarding lists: texts, icon names,
 * selection state, a key and a command. Only the four text and icon properties raise change
 * notifications through SetIfChanged. The rest are plain auto-properties, so bindings are not told
 * when they change later.
 */
using System.Windows.Media;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class SelectButtonViewModel : NotifyPropertyChangedImpl
    {
        public SelectButtonViewModel() {}

        private string _largeText;
        public string LargeText
        {
            get { return _largeText; }
            set { SetIfChanged(value, ref _largeText); }
        }

        private string _smallText;
        public string SmallText
        {
            get { return _smallText; }
            set { SetIfChanged(value, ref _smallText); }
        }

        private string _icon;
        public string Icon
        {
            get { return _icon; }
            set { SetIfChanged(value, ref _icon); }
        }

        private string _invertedIcon;

        public string InvertedIcon
        {
            get { return _invertedIcon; }
            set { SetIfChanged(value, ref _invertedIcon); }
        }

        public DrawingImage ResolvedIcon { get; set; }
        /// <summary>
        /// SelectTenantViewModel sets this directly to mark a tenant as chosen and reads it back to
        /// find the selected tenant.
        /// </summary>
        public bool IsSelected { get; set; }
        public string Key { get; set; }
        public ICommandBase Command { get; set; }
    }
}
