/*
 * Shows a folder browser on a dedicated thread and blocks until it closes. The chosen path is
 * returned through SelectedFolder, and an empty choice ends in OperationCanceledException.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UiPath.Core.Activities
{
	/// <summary>
	/// Opens a Windows folder dialog for the user to select a folder
	/// </summary>
	public class SelectFolder : CodeActivity
	{
		#region Properties

		/// <summary>
		/// Contains the folder selected by the user
		/// </summary>
		[Category("Output")]
		public OutArgument<string> SelectedFolder { get; set; }

		#endregion

		protected override void Execute(CodeActivityContext context)
		{
			string selectedPath = null;
			// Carries either completion or the dialog thread's exception back to the workflow
			// thread.
			var tcs = new TaskCompletionSource<bool>();
			var thread = new System.Threading.Thread(() => {
				try
				{
					FolderBrowserDialog fbd = new FolderBrowserDialog();
					fbd.Description = "Select a folder";
					if (fbd.ShowDialog() == DialogResult.OK)
					{
						selectedPath = fbd.SelectedPath;
					}
					tcs.TrySetResult(true);
				}
				catch (Exception ex)
				{
					tcs.TrySetException(ex);
				}
			});

			// The dialog needs a single-threaded apartment, which the workflow thread may not
			// have.
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			tcs.Task.Wait();
			if (tcs.Task.IsFaulted)
			{
				throw tcs.Task.Exception.InnerException;
			}

			if (!string.IsNullOrWhiteSpace(selectedPath))
			{
				SelectedFolder.Set(context, selectedPath);
			}
			else
			{
				// Both Cancel and an empty path end here, so callers cannot tell the two apart.
				throw new OperationCanceledException("Selection was canceled.");
			}
		}
	}
}
