using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Logic for generating a customizable input box
	/// </summary>
	public partial class InputDialogWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
	{
		#region Properties

		/// <summary>
		/// The text for the label next to the input box
		/// </summary>
		public string LabelText { get; set; }

		/// <summary>
		/// The options from which to choose one
		/// </summary>
		public string[] Options { get; set; }

		/// <summary>
		/// The option chosen or the input typed in by the user
		/// </summary>
		public string InputValue { get; internal set; }

		/// <summary>
		/// WPF panel that will be created as input panel
		/// </summary>
		public string InputPanel { get; internal set; }

		/// <summary>
		/// Indicates if the input is a password (that should not be displayed as plain text)
		/// </summary>
		public bool IsPassword { get; internal set; }


		/// <summary>
		/// The setter raises PropertyChanged so that XAML bindings and triggers pick up changes
		/// made in code.
		/// </summary>
		private string selectedValue;
		public string SelectedValue
		{
			get { return selectedValue; }
			set { selectedValue = value; OnNotifyPropertyChanged(nameof(SelectedValue)); }
		}

		private bool showPassword;
		public bool ShowPassword
		{
			get { return showPassword; }
			set { showPassword = value; OnNotifyPropertyChanged(nameof(ShowPassword)); }
		}

		#endregion
		/// <summary>
		/// The input panel depends on the number of options. No options or zero options give a text
		/// box, or a password box when isPassword is set. One option gives a text box prefilled
		/// with it. Two or three give radio buttons, and four or more give a combo box.
		/// </summary>
		public InputDialogWindow(string title, string labelText, string[] options, bool isPassword)
		{
			// Assign parameters
			Title = title ?? string.Empty;
			LabelText = labelText ?? string.Empty;
			Options = options;
			IsPassword = isPassword;
			// The XAML triggers show the TextBox when this is true and the PasswordBox when it is
			// false.
			ShowPassword = !isPassword;
			// These panel names must match the DataTrigger values in the XAML.
			InputPanel = "InputText"; // Default behaviour

			// Create Options panel
			if (Options != null)
			{
				int numOptions = Options.Length;
				if (numOptions == 1)
				{
					// The single option is only a suggestion. It stays editable in the text box.
					SelectedValue = Options[0];
				}
				else if (numOptions == 2 || numOptions == 3)
				{
					InputPanel = "RadioButtons";
				}
				else if (numOptions > 3)
				{
					InputPanel = "ComboBox";
				}
			}


			// WPF canvas setup
			InitializeComponent();

			// Set the input behavior (for the multiline textbox
			this.InputTextBox.AcceptsReturn = !IsPassword;
		}

		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			// Radio buttons are not bound to SelectedValue, so the checked one is copied here.
			if (rb != null) this.SelectedValue = rb.Content.ToString();
		}

		/// <summary>
		/// Close the window and store the input value
		/// </summary>
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// InputValue is set only here and on Enter. Cancel or closing the window leaves it
			// null.
			InputValue = SelectedValue;
			Close();
		}

		/// <summary>
		/// Close the window and store default input
		/// </summary>
		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void InputTextWnd_Loaded(object sender, RoutedEventArgs e)
		{
			// Restores and focuses the window on load so it is ready for typing.
			WindowState = WindowState.Normal;
			Activate();
		}

		/// <summary>
		/// On Enter, it will close the window and store the input value
		/// </summary>
		private void InputTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Shift+Enter is let through so it inserts a newline (AcceptsReturn). Plain Enter
			// submits.
			if (e.Key == Key.Enter && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
			{
				InputValue = SelectedValue;
				Close();
				e.Handled = true;
			}
		}

		/// <summary>
		/// In the password box every Enter submits, with or without Shift.
		/// </summary>
		private void PaswordBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Enter)
			{
				InputValue = SelectedValue;
				Close();
				e.Handled = true;
			}
		}

		#region INotifyPropertyChanged
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		private void OnNotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
