/*
 * Replaces a picture in the document, found by its alternative text, with the image at a given
 * file path. ExecuteAsync reads both arguments on the workflow thread and starts a task running
 * ReplacePictureInternal. There is no EndExecute override and no output, so the base class
 * handling of faults and cancellation is all that runs when the task ends.
 */
using System;
using System.Activities;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities
{
	[LocalizedDisplayName(nameof(Resources.ReplacePictureDisplayName))]
	[LocalizedDescription(nameof(Resources.WordReplacePictureDescription))]
	public class WordReplacePicture : WordInteropActivity
	{
		#region Properties

		#region Input

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.PicturePathDisplayName))]
		[LocalizedDescription(nameof(Resources.PicturePathDescription))]
		[RequiredArgument]
		public InArgument<string> PicturePath { get; set; }

		[LocalizedCategory(nameof(Resources.Input))]
		[LocalizedDisplayName(nameof(Resources.PictureAltTextDisplayName))]
		[LocalizedDescription(nameof(Resources.PictureAltTextDescription))]
		[RequiredArgument]
		public InArgument<string> PictureAltText { get; set; }

		#endregion Input
		#endregion Properties

		#region Constructors

		public WordReplacePicture()
		{

		}

		#endregion Constructors

		#region Protected Methods

		protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
		{
			// Both values are read before the task starts, because the context is not used inside
			// the lambda.
			var picturePath = PicturePath.Get(context);
			var pictureAltText = PictureAltText.Get(context);

			return TaskUtilities.StartNew<object>(() =>
			{
				ReplacePictureInternal(Document, pictureAltText, picturePath);
				// true only satisfies the Task<object> signature; nothing reads it, because
				// EndExecute is not overridden here.
				return true;
			});
		}

		#endregion Protected Methods

		#region Internal Static Methods

		/// <summary>
		/// A false result from ReplacePicture becomes an ArgumentException naming the alt text
		/// searched for. It is thrown inside the task, so the base EndExecute rethrows it.
		/// </summary>
		internal static void ReplacePictureInternal(WordDocument wordDocument, string pictureAltText, string picturePath)
		{
			if (!wordDocument.ReplacePicture(pictureAltText, picturePath))
			{
				throw new ArgumentException(string.Format(Resources.ReplacePictureNotFoundException, Resources.PictureAltTextDisplayName, pictureAltText));
			}
		}

		#endregion Internal Static Methods
	}
}
