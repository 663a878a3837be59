using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Prompts input from the user
	/// </summary>
	public class InputDialog : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// Title of the dialog box
		/// </summary>
		[Category("Input")]
		public InArgument<string> Title { get; set; }

		/// <summary>
		/// Label text for the input box
		/// </summary>
		[Category("Input")]
		public InArgument<string> Label { get; set; }

		/// <summary>
		/// List of options
		/// </summary>
		[Category("Input")]
		public InArgument<string[]> Options { get; set; }

		/// <summary>
		/// Used only when Options is null. Indicates if the input is a password (hides the text)
		/// </summary>
		[Category("Input")]
		public bool IsPassword { get; set; }

		#endregion

		#region Outputs

		/// <summary>
		/// Input value
		/// </summary>
		public OutArgument Result { get; set; }

		#endregion

		#endregion

		#region Constructors

		public InputDialog()
		{
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Options is checked for being bound, not for its value. Any bound Options together with
		/// IsPassword is rejected, because the password box only appears for free-text input.
		/// </summary>
		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			if (IsPassword && Options != null)
			{
				metadata.AddValidationError("Can't have both IsPassword and Options properties set.");
			}

			base.CacheMetadata(metadata);

			var argType = typeof(object);
			if (Result != null) argType = Result.ArgumentType;
			var arg1 = new RuntimeArgument("Result", argType, ArgumentDirection.Out);
			metadata.Bind(Result, arg1);
			metadata.AddArgument(arg1);
		}

		protected override void Execute(CodeActivityContext context)
		{
			string inputValue = null;
			// The WPF window needs an STA thread, so it runs on its own thread. Join blocks the
			// activity until the window closes.
			Thread thread = new Thread(() =>
			{
				var inputBox = new InputDialogWindow(Title.Get(context), Label.Get(context), Options.Get(context), IsPassword);
				inputBox.ShowDialog();
				// This stays null when the window closes without OK or Enter.
				inputValue = inputBox.InputValue;
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();

			// The dialog is shown even when Result is unbound; the answer is then dropped.
			if (Result == null || Result.Expression == null) { return; }
			try
			{
				Result.Set(context, inputValue);
			}
			catch(InvalidOperationException)
			{
				// As with the row value, a value Set rejects is converted to the bound variable's
				// type.
				if (Result != null) Result.Set(context, System.ComponentModel.TypeDescriptor.GetConverter(Result.ArgumentType).ConvertFrom(inputValue));
			}

		}

		#endregion
	}
}
