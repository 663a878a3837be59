/*
 * Describes one found element: its matching selector, its mobile UI node and, when known, its
 * bounding rectangle.
 */
using System.Drawing;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Contracts.Find;
using UiPath.MobileAutomation.Models.Selectors;

namespace UiPath.MobileAutomation.Runtime.Models
{
	class TargetResult : ITargetResult
	{
		public SelectorModel Selector { get; set; }
		public IUiNodeMobile UiNode { get; set; }

		public RectangleF? Rectangle { get; set; }
	}
}
