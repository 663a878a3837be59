/*
 * Bindable category entry for a business toolbox filter, holding display data and a checked state;
 * the constants name the Other and Common filter strings and the all-activities category id.
 */
using System;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    public sealed class BusinessCategoryViewModel : NotifyPropertyChangedImpl
    {
        public const String OtherCategoryFilterString = "Other";
        public const String CommonCategoryFilterString = "Common";
        public const String AllActivitiesCategoryId = "Category.All";

        private bool _isChecked;

        public String Name { get; set; }
        public String Id { get; set; }
        public Brush Color { get; set; }
        public String Description { get; set; }
        public String FilterString { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // Unlike IsVisible on the activity model, this raises PropertyChanged on every
                // assignment, even when the value is the same.
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }
    }
}
