/*
 * Writes text into a named bookmark of the scope's document. ExecuteAsync reads the bookmark name
 * and text on the workflow thread and starts a task that calls WriteBookmarkInternal. The task
 * returns null and EndExecute is not overridden, so the base class fault and cancellation handling
 * is all that runs on completion.
 */
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
	/// <summary>
	/// Set the content of a Word bookmark in the document. Can be called only inside a Word Application Scope.
	/// </summary>
	[LocalizedDisplayName(nameof(Resources.SetBookmarkContentDisplayName))]
	[LocalizedDescription(nameof(Resources.SetBookmarkContentDescription))]
	public class WordSetBookmarkContent : WordInteropActivity
	{
		#region Properties

		#region Input

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.BookmarkNameDisplayName))]
		[RequiredArgument]
		public InArgument<string> BookmarkName { get; set; }

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.BookmarkTextDisplayName))]
		[RequiredArgument]
		public InArgument<string> BookmarkText { get; set; }

		#endregion Input

		#endregion Properties

		#region Constructors

		public WordSetBookmarkContent()
		{
		}

		#endregion Constructors

		#region Protected Methods

		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			// Both arguments are read here, because the task lambda does not use the context.
			var bookmark = BookmarkName.Get(context);
			var text = BookmarkText.Get(context);

			return TaskUtilities.StartNew<object>(() =>
			{
				WriteBookmarkInternal(Document, bookmark, text);
				// null only fills the Task<object> signature; this activity has no output.
				return null;
			});
		}
		#endregion Protected Methods

		#region Internal Static Methods

		/// <summary>
		/// Passes the arguments straight to WordDocument.WriteBookmark. Any exception it raises
		/// faults the task, and the base EndExecute rethrows it.
		/// </summary>
		internal static void WriteBookmarkInternal(WordDocument wordDocument, string bookmark, string text)
		{
			wordDocument.WriteBookmark(bookmark, text);
		}
		#endregion Internal Methods
	}
}
