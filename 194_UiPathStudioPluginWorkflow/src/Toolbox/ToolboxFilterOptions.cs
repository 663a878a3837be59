/*
 * Bindable set of toolbox filter and display switches, each written through the base class
 * SetIfChanged. Activities and triggers are linked so that clearing one turns the other on, which
 * keeps at least one of the two shown at all times. The defaults show activities, categories and
 * description search, with every other switch off.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public sealed class ToolboxFilterOptions : NotifyPropertyChangedImpl
    {
        private bool _showActivities = true;

        private bool _showTriggers;

        private bool _showDiscovered;

        private bool _classicToggle;

        private bool _modernToggle;

        private bool _showCategories = true;

        private bool _groupByPackages;

        private bool _searchByDescription = true;

        private bool _showDeveloper;

        public bool ShowActivities
        {
            get => _showActivities;
            set
            {
                // Turning activities off first forces triggers on; the nested setter does not call
                // back here because it receives true, so ShowActivities = false ends with
                // activities false and triggers true.
                if (!value)
                {
                    ShowTriggers = true;
                }
                SetIfChanged(value, ref _showActivities);
            }
        }

        public bool ShowTriggers
        {
            get => _showTriggers;
            set
            {
                // Mirror of the rule above: clearing triggers turns activities on, so both can
                // never be off together.
                if (!value)
                {
                    ShowActivities = true;
                }
                SetIfChanged(value, ref _showTriggers);
            }
        }

        public bool ShowDiscovered
        {
            get => _showDiscovered;
            set => SetIfChanged(value, ref _showDiscovered);
        }

        public bool ClassicToggle
        {
            get => _classicToggle;
            set => SetIfChanged(value, ref _classicToggle);
        }

        public bool ModernToggle
        {
            get => _modernToggle;
            set => SetIfChanged(value, ref _modernToggle);
        }

        public bool ShowCategories
        {
            get => _showCategories;
            set => SetIfChanged(value, ref _showCategories);
        }

        public bool GroupByPackages
        {
            get => _groupByPackages;
            set => SetIfChanged(value, ref _groupByPackages);
        }

        public bool SearchByDescription
        {
            get => _searchByDescription;
            set => SetIfChanged(value, ref _searchByDescription);
        }

        public bool ShowDeveloper
        {
            get => _showDeveloper;
            set => SetIfChanged(value, ref _showDeveloper);
        }
    }
}
