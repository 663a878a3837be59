/*
 * Pairs a found UI element with a relative position and passes both to AnchorElement.FindByAnchor,
 * either with a selector or with an image and match accuracy.
 */
namespace UiPath.Core.Activities
{
	public class Anchor
	{
		internal UiElement Element { get; set; }

		internal AnchorPosition Position { get; set; }

		internal UiElement FindElement(UiElement baseElement, Selector filter)
		{
			UiElement element = Element;
			return AnchorElement.FindByAnchor(baseElement, element, filter, Position);
		}

		internal UiElement FindElementByImage(UiElement baseElement, Image imgFilter, double accuracy)
		{
			UiElement element = Element;
			return AnchorElement.FindByAnchor(baseElement, element, imgFilter, accuracy, Position);
		}
	}
}
