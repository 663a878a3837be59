/*
 * Holds dropdown items found visually, with their word details and the options area's screen
 * rectangle.
 */
using System.Drawing;

using UiPath.Shared.Text;

namespace UiPath.Semantic.Activities.Models
{
	internal class VisionDropDownDetectionResult
	{
		public string[] Items { get; set; }

		public IWordInfo[] WordsInfo { get; set; }

		public Rectangle OptionsAreaOnScreen { get; set; }
	}
}
