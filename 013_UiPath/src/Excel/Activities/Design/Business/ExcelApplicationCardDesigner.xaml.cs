/*
 * Designer code-behind for the Excel application card. It offers a bindable list of
 * read-formatting choices backed by the model's "ReadFormatting" property and supplies localized
 * messages for variable-name validation. It can prompt the user to pick a template file. It sends
 * telemetry whenever "TemplatePath" changes. The constructor builds the options and hooks
 * Unloaded. OnModelItemChanged subscribes to the model item's PropertyChanged event, and Unloaded
 * removes that subscription. The checkbox handlers keep a flag that the telemetry message reports.
 */
using System.Windows;

using UiPath.Shared.Activities.Design.Business;
using JetBrains.Annotations;

using UiPath.Excel.Activities.Design.Properties;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using UiPath.Activities.Contracts.NetFramework.ProjectResources;
using UiPath.Excel.Activities.Design.Services.Telemetry;
using UiPath.Shared.Telemetry.Contracts;
using UiPath.Shared.Telemetry.Services;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    ///     Interaction logic for ExcelApplicationCardDesigner.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ExcelApplicationCardDesigner : BaseBusinessCardActivityDesigner<IWorkbookQuickHandle>, IExcelApplicationCardDesigner
    {
        /// <summary>
        /// Created in the constructor and used only to send the template-path event from
        /// ModelItem_PropertyChanged.
        /// </summary>
        private readonly ITelemetryService _telemetryService;
        /// <summary>
        /// Set by the UseTemplate checkbox Checked and Unchecked handlers. It starts false until a
        /// Checked event arrives, and its value is written into the telemetry text on each
        /// TemplatePath change.
        /// </summary>
        private bool _isUseTemplateCheckboxChecked;

        public ReadFormattingOptionViewModel SelectedReadFormattingOption
        {
            // Matches the stored ReadFormatting value against each option's Value. An unset
            // property yields null, which selects the first entry whose Value is null. A stored
            // value that no entry carries returns null.
            get => ReadFormattingOptions.FirstOrDefault(o => o.Value == ModelItem.Properties["ReadFormatting"].Value?.GetCurrentValue() as ReadFormattingOptions?);
            // Writes the option's nullable Value, so choosing the first entry or passing null
            // clears the property to null.
            set => ModelItem.Properties["ReadFormatting"].SetValue(value?.Value);
        }

        public BindingList<ReadFormattingOptionViewModel> ReadFormattingOptions { get; private set; }

        public ExcelApplicationCardDesigner()
        {
            InitializeComponent();
            _telemetryService = new DesignTimeTelemetryService();

            // List order is display order. The first entry carries null, which the getter and
            // setter treat as "no explicit setting".
            ReadFormattingOptions = new BindingList<ReadFormattingOptionViewModel>()
            {
                new ReadFormattingOptionViewModel(Design.Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_SameAsProject, null),
                new ReadFormattingOptionViewModel(Design.Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_Default, UiPath.Excel.ReadFormattingOptions.Default),
                new ReadFormattingOptionViewModel(Design.Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_RawValue, UiPath.Excel.ReadFormattingOptions.RawValue),
                new ReadFormattingOptionViewModel(Design.Properties.UiPath_Excel_Activities_Design.ReadFormattingOptions_DisplayValue, UiPath.Excel.ReadFormattingOptions.DisplayValue),
            };

            // Pairs with the PropertyChanged subscription made in OnModelItemChanged.
            Unloaded += ExcelApplicationCardDesigner_Unloaded;
        }

        public bool SelectTemplate()
        {
            // Runs on the dispatcher thread because it shows a MessageBox and a file picker. It
            // blocks the caller until the user answers and returns whether a template was chosen.
            return Dispatcher.Invoke(() => InternalSelectTemplate());
        }

        protected override string GetInvalidVariableNameErrorMessage(string newName)
        {
            return string.Format(Design.Properties.UiPath_Excel_Activities_Design.InvalidVariableName, newName);
        }

        protected override string GetDuplicateVariableNameInParentsErrorMessage(string newName)
        {
            return string.Format(Design.Properties.UiPath_Excel_Activities_Design.DuplicateVariableNameInParents, newName);
        }

        protected override string GetDuplicateVariableNameInChildrenErrorMessage(string newName)
        {
            return string.Format(Design.Properties.UiPath_Excel_Activities_Design.DuplicateVariableNameInChildren, newName);
        }

        protected override string GetDuplicateVariableNameErrorMessage(string newName)
        {
            return string.Format(Design.Properties.UiPath_Excel_Activities_Design.DuplicateVariableName, newName);
        }

        protected override bool VariableNameExists(string newName)
        {
            // If the service is not registered, the method returns false, so the name is treated
            // as free. Otherwise any non-empty validation error counts as "exists".
            var expressionResourceService = ResourceActionServices.Resolve<ExpressionResourceServiceBase>(nameof(ExpressionResourceServiceBase));
            return expressionResourceService != null && !expressionResourceService.GetResourceNameValidationError(null, newName).IsNullOrEmpty();
        }

        private bool InternalSelectTemplate()
        {
            var result = MessageBox.Show(Design.Properties.UiPath_Excel_Activities_Design.AskToSelectExcelTemplate_Message,
                Design.Properties.UiPath_Excel_Activities_Design.AskToSelectExcelTemplate_Title, MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Short-circuit: the file picker opens only after a Yes answer. UseTemplate is set
            // only when a file was actually selected.
            if (result == MessageBoxResult.Yes && ExcelTemplateFilePathControl.SelectFile())
            {
                // The null-conditional skips the write when the property is absent, but the method
                // still returns true.
                ModelItem.Properties["UseTemplate"]?.SetValue(true);
                return true;
            }

            return false;
        }

        private void TextBoxDelegateInArgumentName_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus is what commits a rename typed into the delegate argument box.
            TryRenameDelegateInArgumentHandler(TextBoxDelegateInArgumentName, ModelItem);
        }

        protected override void OnModelItemChanged(object newItem)
        {
            base.OnModelItemChanged(newItem);

            if (ModelItem != null)
            {
                // Subscribes to whichever item is current after the base class has updated
                // ModelItem.
                ModelItem.PropertyChanged += ModelItem_PropertyChanged;
            }
        }

        private void ModelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TemplatePath")
            {
                // Each step is null-conditional, so a missing value or expression produces null,
                // which string.Format writes as empty text.
                var filePath = ModelItem.Properties["TemplatePath"].Value?.Properties["Expression"]?.ComputedValue?.ToString();
                _telemetryService.TrackEvent(ExcelCardUseTemplateFileEvent.From(
                    string.Format(Design.Properties.UiPath_Excel_Activities_Design.ExcelCardUseTemplateFileEventDescription, _isUseTemplateCheckboxChecked, filePath)), null);
            }
        }

        private void ExcelApplicationCardDesigner_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches from the ModelItem current at unload time.
            ModelItem.PropertyChanged -= ModelItem_PropertyChanged;
        }

        private void UseTemplateCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            // Only CheckBox senders change the flag; other senders are ignored.
            if (sender is CheckBox)
            {
                _isUseTemplateCheckboxChecked = true;
            }
        }

        private void UseTemplateCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                _isUseTemplateCheckboxChecked = false;
            }
        }

        /// <summary>
        /// Pairs a display label with a nullable ReadFormattingOptions value that is written
        /// straight to the model property.
        /// </summary>
        public class ReadFormattingOptionViewModel
        {
            public string Label { [UsedImplicitly] get; set; }
            public ReadFormattingOptions? Value { [UsedImplicitly] get; set; }

            public ReadFormattingOptionViewModel(string label, ReadFormattingOptions? value)
            {
                this.Label = label;
                this.Value = value;
            }
        }
    }
}
