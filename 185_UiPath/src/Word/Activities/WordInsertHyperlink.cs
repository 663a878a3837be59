/*
 * Inserts a hyperlink with given display text and address, either relative to the whole document
 * or relative to a piece of text found in it, and reports in Found whether the insertion took
 * place. At design time CacheMetadata flags text mode when no search argument is bound. At run
 * time ExecuteAsync reads the three strings, CheckParams rejects missing values on the workflow
 * thread, and InsertHyperlinkInternal then runs on a new task and dispatches on the mode to
 * WordDocument. EndExecute lets the base class rethrow faults or mark cancellation, then stores
 * the boolean result in Found.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Enums;
using UiPath.Word.Properties;
using Resources = UiPath.Word.Activities.Properties.Resources;

namespace UiPath.Word.Activities
{
	/// <summary>
	/// Insert Hyperlink in Word Application. Allow insertion of new hyperlinks in Word Application in given text
	/// </summary>
	[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_DisplayName))]
	[LocalizedDescription(nameof(Resources.WordInsertHyperlink_Description))]
	public class WordInsertHyperlink : WordInteropActivity
	{
		#region Properties

		#region Input

		[LocalizedCategory(nameof(Resources.WordInsertHyperlink_Option))]
		[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_TextToDisplay_DisplayName))]
		[RequiredArgument]
		public InArgument<string> TextToDisplay { get; set; }

		[LocalizedCategory(nameof(Resources.WordInsertHyperlink_Option))]
		[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_Address_DisplayName))]
		[RequiredArgument]
		public InArgument<string> Address { get; set; }

		[LocalizedCategory(nameof(Resources.WordInsertHyperlink_Option))]
		[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_TextToSearchFor_DisplayName))]
		public InArgument<string> TextToSearchFor { get; set; }

		/// <summary>
		/// No initializer, so a new activity starts at the enum's default value.
		/// </summary>
		[LocalizedCategory(nameof(Resources.WordInsertHyperlink_Option))]
		[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_InsertRelativeTo_DisplayName))]
		public InsertHyperlinkRelativeToType InsertRelativeTo { get; set; }

		/// <summary>
		/// Defaults to After, so the link is placed after the anchor unless the user changes it.
		/// </summary>
		[LocalizedCategory(nameof(Resources.WordInsertHyperlink_Option))]
		[LocalizedDisplayName(nameof(Resources.WordInsertHyperlink_Position_DisplayName))]
		public Position Position { get; set; } = Position.After;

		#endregion Input

		#region Result

		[LocalizedCategory(nameof(Resources.Result))]
		[LocalizedDisplayName(nameof(Resources.FoundDisplayName))]
		public OutArgument<bool> Found { get; set; }

		#endregion Result

		#endregion Properties

		#region Constructors

		public WordInsertHyperlink()
		{
		}

		#endregion Constructors

		#region Protected Methods

		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);

			// Only checks that an argument is bound; an expression that evaluates to an empty
			// string is caught later by CheckParams.
			if (InsertRelativeTo == InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText && TextToSearchFor == null)
			{
				metadata.AddValidationError(Resources.TextToSearchFor_NullException);
			}
		}

		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			// Arguments are read here, before the task starts, because the activity context is
			// only used on the workflow thread.
			string textToSearch = TextToSearchFor.Get(context);
			var textToDisplay = TextToDisplay.Get(context);
			var address = Address.Get(context);

			// Because validation runs before the task is created, its ArgumentException is thrown
			// straight out of ExecuteAsync rather than becoming a task fault.
			CheckParams(textToSearch, textToDisplay, address, InsertRelativeTo);

			// The cast boxes the boolean result so the lambda matches Task<object>; EndExecute
			// later reads it back into Found.
			return Task.Factory.StartNew(() => (object)InsertHyperlinkInternal(Document, InsertRelativeTo, Position, textToDisplay, address, textToSearch));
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
		/// The checks run in a fixed order and the first failure throws: search text (only in text
		/// mode), then display text, then address. For example, in document mode with an empty
		/// search text and an empty display text, the error names TextToDisplay, because the search
		/// check is skipped. Each exception uses the field's display name both in the message and
		/// as the parameter name.
		/// </summary>
		internal static void CheckParams(string textToSearch, string textToDisplay, string address, InsertHyperlinkRelativeToType insertHyperlinkRelativeTo)
		{
			if (insertHyperlinkRelativeTo == InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText && string.IsNullOrEmpty(textToSearch))
			{
				throw new ArgumentException(string.Format(Resources.ParameterMissingException, Resources.WordInsertHyperlink_TextToSearchFor_DisplayName), Resources.WordInsertHyperlink_TextToSearchFor_DisplayName);
			}
			if (string.IsNullOrEmpty(textToDisplay))
			{
				throw new ArgumentException(string.Format(Resources.ParameterMissingException, Resources.WordInsertHyperlink_TextToDisplay_DisplayName), Resources.WordInsertHyperlink_TextToDisplay_DisplayName);
			}
			if (string.IsNullOrEmpty(address))
			{
				throw new ArgumentException(string.Format(Resources.ParameterMissingException, Resources.WordInsertHyperlink_Address_DisplayName), Resources.WordInsertHyperlink_Address_DisplayName);
			}
		}

		/// <summary>
		/// Returns the boolean from the WordDocument method for the chosen mode. Any other enum
		/// value throws WordException inside the task, and the base EndExecute rethrows it.
		/// </summary>
		internal static bool InsertHyperlinkInternal(WordDocument document, InsertHyperlinkRelativeToType insertHyperlinkRelativeTo, Position position, string textToDisplay, string address, string textToSearch)
		{
			return insertHyperlinkRelativeTo switch
			{
				InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument => document.InsertHyperlinkRelativeToDocument(position, textToDisplay, address),
				InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText => document.InsertHyperlinkRelativeToText(position, textToDisplay, address, textToSearch),
				_ => throw new WordException(UiPath_Word.WordInsertHyperlink_UnsuportedOperationExceptionMessage),
			};
		}
		#endregion Internal Static Methods
	}
}
