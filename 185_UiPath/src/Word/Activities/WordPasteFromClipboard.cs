/*
 * Pastes the clipboard contents into the document, either relative to the whole document or
 * relative to a text found in it, with a chosen position and paste formatting option, and reports
 * success in Found. At design time CacheMetadata flags text mode when no search text is bound. At
 * run time ExecuteAsync reads the search text and starts a task running
 * PasteFromClipboardInternal, which dispatches on the mode to WordDocument. EndExecute defers
 * faults and cancellation to the base class, then writes the boolean result to Found.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Enums;
using UiPath.Word.Properties;
using Resources = UiPath.Word.Activities.Properties.Resources;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities
{
	/// <summary>
	/// Insert Paste in Word Application. Allow insertion of new paste in Word Application in given text
	/// </summary>
	[LocalizedDisplayName(nameof(Resources.WordPasteFromClipboard_DisplayName))]
	[LocalizedDescription(nameof(Resources.WordPasteFromClipboard_Description))]
	public class WordPasteFromClipboard : WordInteropActivity
	{
		#region Properties

		#region Input

		/// <summary>
		/// No initializer, so a new activity starts at the enum's default value.
		/// </summary>
		[LocalizedCategory(nameof(Resources.WordPasteFromClipboard_Option))]
		[LocalizedDisplayName(nameof(Resources.WordPasteFromClipboard_PasteRelativeToDisplayName))]
		public PasteRelativeToType PasteRelativeTo { get; set; }

		/// <summary>
		/// Holds the text to search for in text mode; this activity applies no run-time emptiness
		/// check to it.
		/// </summary>
		[LocalizedCategory(nameof(Resources.WordPasteFromClipboard_Option))]
		[LocalizedDisplayName(nameof(Resources.WordPasteFromClipboard_TextDisplayName))]
		public InArgument<string> Text { get; set; }

		[LocalizedCategory(nameof(Resources.WordPasteFromClipboard_Option))]
		[LocalizedDisplayName(nameof(Resources.WordPasteFromClipboard_PositionDisplayName))]
		public Position Position { get; set; } = Position.After;

		/// <summary>
		/// Defaults to PasteFormatting when the user picks nothing.
		/// </summary>
		[LocalizedCategory(nameof(Resources.WordPasteFromClipboard_Option))]
		[LocalizedDisplayName(nameof(Resources.WordPasteFromClipboard_PasteOptionDisplayName))]
		public PasteOptionType PasteOption { get; set; } = PasteOptionType.PasteFormatting;
		#endregion Input

		#region Result

		[LocalizedCategory(nameof(Resources.Result))]
		[LocalizedDisplayName(nameof(Resources.FoundDisplayName))]
		public OutArgument<bool> Found { get; set; }

		#endregion Result

		#endregion Properties

		#region Constructors

		public WordPasteFromClipboard()
		{
		}

		#endregion Constructors

		#region Protected Methods

		protected override void CacheMetadata(CodeActivityMetadata metadata)
		{
			// This check runs before base.CacheMetadata, and only verifies at design time that an
			// argument is bound.
			if (PasteRelativeTo == PasteRelativeToType.PasteFromClipboardRelativeToText && Text == null)
			{
				metadata.AddValidationError(Resources.TextToSearchFor_NullException);
			}

			base.CacheMetadata(metadata);
		}

		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			// Read on the workflow thread, because the lambda below runs on a task that must not
			// touch the context.
			var search = Text.Get(context);
			return TaskUtilities.StartNew<object>(() => PasteFromClipboardInternal(Document, PasteRelativeTo, Position, PasteOption, search));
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

		#region Internal Methods
		/// <summary>
		/// Returns the boolean from the WordDocument paste method for the chosen mode. Any other
		/// enum value throws WordException inside the task, and the base EndExecute rethrows it.
		/// </summary>
		internal static bool PasteFromClipboardInternal(WordDocument wordDocument, PasteRelativeToType pasteRelativeTo, Position position, PasteOptionType pasteOption, string textToSearch)
		{
			return pasteRelativeTo switch
			{
				PasteRelativeToType.PasteFromClipboardRelativeToDocument => wordDocument.PasteFromClipboardRelativeToDocument(position, pasteOption),
				PasteRelativeToType.PasteFromClipboardRelativeToText => wordDocument.PasteFromClipboardRelativeToText(position, pasteOption, textToSearch),
				_ => throw new WordException(UiPath_Word.WordPasteFromClipboard_UnsuportedOperationExceptionMessage),
			};
		}
		#endregion Internal Methods
	}
}
