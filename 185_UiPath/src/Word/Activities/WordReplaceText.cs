/*
 * Replaces occurrences of a search string with a replacement string and reports in Found whether a
 * match was found. ExecuteAsync reads both strings, CheckParams rejects null or overlong values on
 * the workflow thread, and ReplaceTextInternal then runs on a task with the ReplaceAll flag.
 * EndExecute lets the base class rethrow faults or mark cancellation, then writes the boolean
 * result to Found.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
	/// <summary>
	/// Replaces text in the Word Application.
	/// </summary>
	[LocalizedDisplayName(nameof(Resources.WordReplaceText_DisplayName))]
	[LocalizedDescription(nameof(Resources.WordReplaceText_Description))]
	public class WordReplaceText : WordInteropActivity
	{
		#region Properties

		#region Input

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.SearchDisplayName))]
		[RequiredArgument]
		public InArgument<string> Search { get; set; }

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.Replace))]
		[RequiredArgument]
		public InArgument<string> Replace { get; set; }

		/// <summary>
		/// Defaults to true; when false, the flag is passed to WordDocument.ReplaceText unchanged.
		/// </summary>
		[LocalizedCategory(nameof(Resources.Options))]
		[LocalizedDisplayName(nameof(Resources.ReplaceAllDisplayName))]
		public bool ReplaceAll { get; set; } = true;

		#endregion Input

		#region Result

		[LocalizedCategory(nameof(Resources.Result))]
		[LocalizedDisplayName(nameof(Resources.FoundDisplayName))]
		public OutArgument<bool> Found { get; set; }

		#endregion Result
		#endregion Properties

		#region Constructors

		public WordReplaceText()
		{
		}

		#endregion Constructors

		#region Protected Methods
		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			var search = Search.Get(context);
			var replace = Replace.Get(context);

			// Validation runs before the task is created, so its errors are thrown from
			// ExecuteAsync itself.
			CheckParams(search, replace);

			return TaskUtilities.StartNew<object>(() => ReplaceTextInternal(Document, search, replace, ReplaceAll));
		}

		protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
		{
			base.EndExecute(context, result);
			var t = result as Task<object>;

			try
			{
				Found.Set(context, t.Result);
			}
			catch (OperationCanceledException)
			{
				context.MarkCanceled();
			}
		}
		#endregion Protected Methods

		#region Internal Static Methods
		/// <summary>
		/// Only null is rejected, so empty strings pass. Length is checked only after both null
		/// checks, so a null search is reported as missing rather than as too long.
		/// </summary>
		internal static void CheckParams(string search, string replace)
		{
			if (search == null)
			{
				throw new ArgumentException(string.Format(Resources.ParameterMissingException, Resources.Search), Resources.Search);
			}

			if (replace == null)
			{
				throw new ArgumentException(string.Format(Resources.ParameterMissingException, Resources.Replace), Resources.Replace);
			}

			// A 255-character search string is accepted and a 256-character one throws; the
			// replacement string below has the same bound but a different message.
			if (search.Length > 255)
			{
				throw new ArgumentException(string.Format(Resources.TextParameterTooLongException, Resources.Search), Resources.Search);
			}

			if (replace.Length > 255)
			{
				throw new ArgumentException(string.Format(Resources.ReplaceParameterTooLongException, Resources.Replace), Resources.Replace);
			}
		}

		/// <summary>
		/// The boolean from WordDocument.ReplaceText becomes the task result that EndExecute stores
		/// in Found.
		/// </summary>
		internal static bool ReplaceTextInternal(WordDocument wordDocument, string search, string replace, bool replaceAll)
			=> wordDocument.ReplaceText(search, replace, replaceAll);
		#endregion Internal Methods
	}
}
