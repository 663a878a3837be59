/*
 * Reads the sensitivity label of the document provided by the enclosing scope and returns it
 * through the SensitivityLabel output. ExecuteAsync starts a task that asks WordDocumentFactory
 * for the label of the Document field, which the base class fills in before calling ExecuteAsync.
 * When the task ends, EndExecute first lets the base class rethrow a fault or mark cancellation,
 * then copies the task result into the output. Browsable(false) keeps the activity out of designer
 * property listings.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Enums;
using UiPath.Word.Utilities;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
	[LocalizedDisplayName(nameof(Resources.WordGetSensitivityLabel_DisplayName))]
	[LocalizedDescription(nameof(Resources.WordGetSensitivityLabel_Description))]
	[Browsable(false)]
	public class WordGetSensitivityLabel : WordInteropActivity
	{
		#region Properties

		#region Output

		[LocalizedCategory(nameof(Resources.Output))]
		[LocalizedDisplayName(nameof(Resources.WordGetSensitivityLabel_SensitivityLabelDisplayName))]
		[LocalizedDescription(nameof(Resources.WordGetSensitivityLabel_SensitivityLabelDescription))]
		public OutArgument<IWordLabelObject> SensitivityLabel { get; set; }

		#endregion Output

		#endregion Properties

		#region Constructors

		public WordGetSensitivityLabel()
		{
		}

		#endregion Constructors

		#region Protected Methods

		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
			=> TaskUtilities.StartNew<object>(() => GetSensitivityLabelInternal(Document));

		protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
		{
			base.EndExecute(context, result);
			// result is the Task<object> that the base BeginExecute returned, so the cast yields
			// that task.
			var t = result as Task<object>;

			try
			{
				// Reading Result waits on the task, which has already completed by the time
				// EndExecute runs.
				SensitivityLabel.Set(context, t.Result);
			}
			catch (OperationCanceledException)
			{
				context.MarkCanceled();
			}
		}

		#endregion Protected Methods

		#region Internal Static Methods
		/// <summary>
		/// Accepts the IWordDocument interface, so the WordDocument held in Document is passed
		/// through as that interface.
		/// </summary>
		internal static IWordLabelObject GetSensitivityLabelInternal(IWordDocument document)
			=> WordDocumentFactory.GetSensitivityLabel(document);

		#endregion Internal Methods
	}
}
