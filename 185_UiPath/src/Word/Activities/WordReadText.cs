/*
 * Reads the full text of the scope's document into the Text output. ExecuteAsync starts a task
 * that calls ReadText on the Document field. EndExecute lets the base class rethrow a fault or
 * mark cancellation, then stores the task's string result in Text.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;

namespace UiPath.Word.Activities
{
	[LocalizedDisplayName(nameof(Resources.ReadTextDisplayName))]
	[LocalizedDescription(nameof(Resources.WordReadTextDescription))]
	public class WordReadText : WordInteropActivity
	{
		#region Properties

		#region Output

		[LocalizedCategory(nameof(Resources.Output))]
		[LocalizedDisplayName(nameof(Resources.TextDisplayName))]
		[RequiredArgument]
		public OutArgument<string> Text { get; set; }

		#endregion Output

		#endregion Properties

		#region Constructors

		public WordReadText()
		{

		}

		#endregion Constructors

		#region Protected Methods
		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
			=> TaskUtilities.StartNew<object>(() => ReadTextInternal(Document));

		protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
		{
			base.EndExecute(context, result);
			var t = result as Task<object>;

			try
			{
				// The string returned by ReadTextInternal arrives boxed as object and is assigned
				// to the string output.
				Text.Set(context, t.Result);
			}
			catch (OperationCanceledException)
			{
				context.MarkCanceled();
			}
		}
		#endregion Protected Methods

		#region Internal Static Methods

		/// <summary>
		/// Passes the document straight through to WordDocument.ReadText; this method adds no
		/// handling of its own.
		/// </summary>
		internal static string ReadTextInternal(WordDocument wordDocument)
			=> wordDocument.ReadText();

		#endregion Internal Static Methods
	}
}
