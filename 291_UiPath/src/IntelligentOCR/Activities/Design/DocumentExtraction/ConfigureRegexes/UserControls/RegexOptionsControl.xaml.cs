/*
 * Provides a dropdown of checkable regex option flags that edits a single RegexOptions value.
 * RegexOptionsControl builds one EnumDropdownItemModel per supported flag from the current
 * Options, hands that list to the ddlOptions dropdown, and folds the checked items back into
 * Options when a checkbox toggles. Each Options change rebuilds the list, rebinds the dropdown and
 * raises notifications for SelectedOptions, the text summary, and IsOptionsValid, which tests the
 * combination with a throwaway match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using CheckBox = System.Windows.Controls.CheckBox;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.UserControls
{
    /// <summary>
    /// One dropdown entry for a single RegexOptions flag, whose checked state is taken from a
    /// combined options value when it is created.
    /// </summary>
    internal class EnumDropdownItemModel
    {
        public string DisplayName { get; set; }

        public RegexOptions Flag { get; set; }

        public bool IsChecked { get; set; }

        public string ToolTip { get; set; }

        public EnumDropdownItemModel(RegexOptions boundEnum, RegexOptions flag, string toolTip)
        {
            DisplayName = flag.ToString();
            Flag = flag;
            // Bitwise test of the flag inside the combined value: boundEnum IgnoreCase | Multiline
            // (1 | 2 = 3) and flag Multiline (2) give 3 & 2 = 2, so the entry starts checked.
            IsChecked = (boundEnum & flag) != 0;
            ToolTip = toolTip;
        }

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// Interaction logic for RegexOptionsControl.xaml
    /// </summary>
    internal partial class RegexOptionsControl : INotifyPropertyChanged
    {
        /// <summary>
        /// No default is given, so Options starts at the enum default, RegexOptions.None. The
        /// callback rebuilds the items on every value change, including changes made through
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty OptionsProperty =
            DependencyProperty.Register(nameof(Options), typeof(RegexOptions),
                typeof(RegexOptionsControl), new PropertyMetadata(OnOptionsChangedCallBack));

        public RegexOptionsControl()
        {
            // ItemSource is built before InitializeComponent. BindDropDown runs after it because
            // ddlOptions only exists once the XAML is loaded.
            InitializeItemsFromEnum();
            InitializeComponent();
            BindDropDown();
        }

        /// <summary>
        /// Gets or sets the options passed from the parent
        /// </summary>
        public RegexOptions Options
        {
            get => (RegexOptions)GetValue(OptionsProperty);
            set
            {
                SetValue(OptionsProperty, value);
                OnPropertyChanged(nameof(SelectedOptions));
                OnPropertyChanged(nameof(IsOptionsValid));
            }
        }

        /// <summary>
        /// Gets the string representation of the options. This is bound to the string in the textbox.
        /// </summary>
        public string SelectedOptions
        {
            get
            {
                if (!IsOptionsValid)
                {
                    return Design.Properties.UiPath_IntelligentOCR_Activities_Design.ConfigureRegexExtractorWizard_TheOptionsCombinationIsNotValid;
                }

                // Names follow ItemSource order, not flag value order. For example, IgnoreCase and
                // Multiline checked give "IgnoreCase, Multiline".
                var selectedItems = string.Join(", ",
                    ItemSource.Where(i => i.IsChecked).Select(i => i.DisplayName));
                // return none if no item is checked
                return !string.IsNullOrEmpty(selectedItems)
                    ? selectedItems
                    : Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_None;
            }
        }

        /// <summary>
        /// Returns whether the options combination is valid or not
        /// </summary>
        public bool IsOptionsValid
        {
            get
            {
                try
                {
                    // The fixed pattern is matched only so that Regex checks the options.
                    // Combinations it rejects, such as ECMAScript with anything but IgnoreCase,
                    // Multiline or Compiled, throw an ArgumentException subtype.
                    _ = Regex.Match("", "exp", Options);
                }
                catch (ArgumentException)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets the item-source for the dropdown.
        /// </summary>
        public List<EnumDropdownItemModel> ItemSource { get; set; }

        /// <summary>
        ///     Executes when the dependency property value is changed.
        /// </summary>
        /// <param name="sender">Dependency Object.</param>
        /// <param name="e">Event data</param>
        private static void OnOptionsChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is RegexOptionsControl control)
            {
                // Recreating the items picks up the new checked states. Rebinding points the
                // dropdown at the new list, because the old instances are discarded.
                control.InitializeItemsFromEnum();
                control.BindDropDown();
            }
        }

        /// <summary>
        ///     Reading the selections in the controls back into the options
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void ToggleButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Accumulate selected flags into a single enum value
            var options = RegexOptions.None;
            // Reads the checked state from the items. For example, IgnoreCase (1) and Singleline
            // (16) checked give 17, and none checked gives None (0).
            foreach (var item in ItemSource.Where(i => i.IsChecked))
            {
                options |= item.Flag;
            }

            // When the value differs, the setter also fires the dependency property callback,
            // which rebuilds ItemSource from the new value.
            Options = options;
        }

        private void BindDropDown()
        {
            // assign source items
            ddlOptions.ItemsSource = ItemSource;
            // ItemSource always holds eight entries, so First never throws, and the first entry is
            // shown as the selection.
            ddlOptions.SelectedValue = ItemSource.First();
        }

        /// <summary>
        /// Each call replaces the list with new instances rather than updating the old ones, then
        /// refreshes the text and validity bindings.
        /// </summary>
        private void InitializeItemsFromEnum()
        {
            // instantiate the list and add the items
            ItemSource = new List<EnumDropdownItemModel>();
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.CultureInvariant,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_CultureInvariant));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.ECMAScript,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_ECMAScript));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.ExplicitCapture,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_ExplicitCapture));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.IgnoreCase,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_IgnoreCase));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.IgnorePatternWhitespace,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_IgnorePatternWhitespace));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.Singleline,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_Singleline));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.Multiline,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_Multiline));
            ItemSource.Add(new EnumDropdownItemModel(Options, RegexOptions.RightToLeft,
                Design.Properties.UiPath_IntelligentOCR_Activities_Design.Regex_ToolTip_RightToLeft));
            OnPropertyChanged(nameof(SelectedOptions));
            OnPropertyChanged(nameof(IsOptionsValid));
        }

        /// <summary>
        /// Lets bindings to SelectedOptions and IsOptionsValid, which are computed properties,
        /// refresh when Options changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
