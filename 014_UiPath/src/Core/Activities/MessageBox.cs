using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Displays a native message box with a text message and clickable buttons
	/// </summary>
	public class MessageBox : CodeActivity
	{
		#region Properties

		#region Inputs

		/// <summary>
		/// The text message to display
		/// </summary>
		[Category("Input")]
		[RequiredArgument]
		public InArgument<string> Text { get; set; }

		/// <summary>
		/// The group of buttons to display. Default set to OK
		/// </summary>
		[Category("Input")]
		public ButtonOptions Buttons { get; set; }

		/// <summary>
		/// The caption of the message box. If empty, it will display the display name of the activity
		/// </summary>
		[Category("Input")]
		public InArgument<string> Caption { get; set; }

		public bool TopMost { get; set; }

		#endregion

		#region Outputs

		/// <summary>
		/// The choice of the user
		/// </summary>
		[Category("Output")]
		public OutArgument<string> ChosenButton { get; set; }

		#endregion

		#endregion

		public MessageBox()
		{
			// TopMost defaults to true so the box is not hidden behind other windows.
			TopMost = true;
		}

		protected override void Execute(CodeActivityContext context)
		{
			// A null or whitespace-only caption falls back to the activity's DisplayName.
			var caption = !string.IsNullOrWhiteSpace(Caption.Get(context)) ? Caption.Get(context) : DisplayName;
			var text = Text.Get(context);
			var buttons = Buttons;
			var result = UiPath.NativeMessageBox.Show(text, buttons, caption, topMost: TopMost);

			// The clicked button is output in its string form.
			ChosenButton.Set(context, result.ToString());
		}
	}
}
