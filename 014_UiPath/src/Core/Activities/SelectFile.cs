using System;
using System.Activities;
using System.ComponentModel;
using Microsoft.Win32;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Opens a Windows file dialog for the user to select a file
	/// </summary>
	public class SelectFile : CodeActivity
	{
		#region Properties

		//Inputs
		/// <summary>
		/// Filter for the OpenFileDialog
		/// </summary>
		[Category("Input")]
		public string Filter { get; set; }

		//Outputs
		/// <summary>
		/// Contains the file selected by the user
		/// </summary>
		[Category("Output")]
		public OutArgument<string> SelectedFile { get; set; }

		#endregion

		public SelectFile()
		{
			Filter = "All files (*.*)|*.*";
		}

		protected override void Execute(CodeActivityContext context)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "Select File";
			// Turning this off lets the user type the path of a file that does not exist yet.
			ofd.CheckFileExists = false;
			// A blank Filter falls back to all files.
			if (string.IsNullOrWhiteSpace(Filter))
			{
				ofd.Filter = "All files (*.*)|*.*";
			}
			else
			{
				ofd.Filter = Filter;
			}

			var dialogResult = ofd.ShowDialog();
			if (dialogResult == true)
			{
				SelectedFile.Set(context, ofd.FileName);
			}
			else
			{
				// Cancelling or closing the dialog raises OperationCanceledException rather than
				// leaving SelectedFile unset.
				throw new OperationCanceledException("Selection was canceled.");
			}
		}
	}
}
