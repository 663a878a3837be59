/*
 * View-facing model of one business activity: descriptive text, icon, category, weight and
 * identifiers, plus a visibility flag that bound views can use to hide or show it. Only IsVisible
 * raises a change notification; the other properties are plain and notify nothing when set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    internal class BusinessActivityModel : NotifyPropertyChangedImpl
    {
        public const String OtherActivityCategory = "Business.Other";
        public const String CommonActivityCategory = "Business.Common";

        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Returning when the value is unchanged keeps bindings from being notified on
                // no-op assignments.
                if (_isVisible == value)
                {
                    return;
                }

                _isVisible = value;
                OnPropertyChanged();
            }
        }

        public String ClassName { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
        public DrawingImage Icon { get; set; }
        public String Category { get; set; }
        public Double Weight { get; set; }
        public String Id { get; set; }
        public string SearchClassName { get; set; }

        public override String ToString()
        {
            // Joins Name and Description with a newline; string concatenation turns a null part
            // into empty text.
            return Name + "\n" + Description;
        }
    }
}
