/*
 * Opens a dialog that edits one format-typed property of a workflow step. The constructor reads
 * the property's current value into FormatOptions, and the XAML binds to that view model. When the
 * dialog closes with a positive result, the view model is converted back and written to the same
 * property. Any other result leaves the property unchanged.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Input;
using UiPath.Excel.Activities.Business;

namespace UiPath.Excel.Activities.Design.Business
{
	public partial class FormatWizard : WorkflowElementDialog
	{
		public FormatOptionsViewModel FormatOptions { get; set; }

		public static readonly CellFormat[] SHOW_DECIMAL_OPTION;
		public static readonly CellFormat[] SHOW_CURRENCY_OPTION;
		public static readonly CellFormat[] SHOW_SEPARATOR_OPTION;
		public static readonly CellFormat[] SHOW_DATE_OPTION;
		public static readonly CellFormat[] SHOW_TIME_OPTION;
		public static readonly CellFormat[] SHOW_CUSTOM_OPTION;

		private readonly string _propertyName;

		/// <summary>
		/// Edits the step's format property of the given name; the format is read before the
		/// bindings are made.
		/// </summary>
		public FormatWizard(ModelItem modelItem, string propertyName)
		{
			ModelItem = modelItem;
			Context = modelItem.GetEditingContext();
			_propertyName = propertyName;
			InitializeFormatFromProperty();
			InitializeComponent();
		}

		private void InitializeFormatFromProperty()
		{
			// A missing property, an empty value or a value that isn't an ICellFormat all give
			// null here, and that null is passed on as it is.
			var format = ModelItem.Properties[_propertyName]?.Value?.GetCurrentValue() as ICellFormat;
			FormatOptions = FormatOptionsViewModel.FromICellFormat(format);
		}

		protected override void OnWorkflowElementDialogClosed(bool? dialogResult)
		{
			// A null result, such as when the window is dismissed without a choice, is treated the
			// same as false.
			if (dialogResult.HasValue && dialogResult.Value)
			{
				SaveFormat();
			}

			base.OnWorkflowElementDialogClosed(dialogResult);
		}

		internal void SaveFormat()
		{
			ModelItem.Properties[_propertyName].SetValue(FormatOptions.ToICellFormat());
		}

		private void DecimalsTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Each typed piece of text is blocked unless it parses as an integer, so "5" passes
			// while "a" or "." is rejected.
			e.Handled = !int.TryParse(e.Text, out var _);
		}
	}
}
