using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
	/// <summary>
	/// Displays a dialog box that contains a border and a arrow
	/// </summary>
	public class Callout : TargetAsyncActivity
	{
		#region Properties

		/// <summary>
		/// Input - Title of the callout box
		/// </summary>
		[RequiredArgument]
		[Category("Input")]
		public InArgument<string> Title { get; set; }

		/// <summary>
		/// Input - Content of the callout box
		/// </summary>
		[RequiredArgument]
		[Category("Input")]
		public InArgument<string> Content { get; set; }

		/// <summary>
		/// Input - Displays the callout only for the period entered. Set to 0 to not autoclose the dialog
		/// </summary>
		[Category("Options")]
		public InArgument<int> Timer { get; set; }

		#endregion
		/// <summary>
		/// The perform the operation asynchronously
		/// </summary>
		/// <param name="context">AsyncCodeActivityContex</param>
		/// <param name="cancellationToken">Indicates if the async operation or the entire process were aborted and the operation should be stopped if possible</param>
		protected override async Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
		{
			string title = Title.Get(context);
			string content = Content.Get(context);
			int timeout = Timer.Get(context);
			// The element is brought to the foreground so the callout points at something visible.
			var item = await Target.GetElementAsync(context, cancellationToken);
			{
				item.BringToForeground();

				var itemRect = item.GetAbsolutePosition(false);
				if (!itemRect.IsEmpty)
				{
					// The callout's top-left corner is placed at the element's centre. For
					// example, Left 100, Top 50, Width 200 and Height 40 give (200, 70). Odd sizes
					// round down, so width 201 still adds 100.
					System.Drawing.Point centerPoint = new System.Drawing.Point((itemRect.Left + itemRect.Width / 2), (itemRect.Top + itemRect.Height / 2));
					// The WPF window needs an STA thread. Join keeps the activity running until
					// the callout closes, either by itself after Timer or, with 0, by the user.
					var thread = new Thread(() =>
					{
						Activities.Element.Actions.CalloutWindow calloutWindow = new Activities.Element.Actions.CalloutWindow(title, content, timeout)
						{
							WindowStartupLocation = System.Windows.WindowStartupLocation.Manual,
							Left = centerPoint.X,
							Top = centerPoint.Y,
						};
						calloutWindow.ShowDialog();
					});
					thread.SetApartmentState(ApartmentState.STA);
					thread.Start();
					thread.Join();
				}
				else
				{
					// An element with no on-screen rectangle has no point to anchor the callout
					// to.
					throw new Exception(Resources.ElementPositionEmpty);
				}
			} 
		}
	}
}
