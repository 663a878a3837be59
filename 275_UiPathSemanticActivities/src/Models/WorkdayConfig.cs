/*
 * Holds match data, defaulting to an empty array rather than null, and selector strings with
 * defaults, and builds popup selectors from a popup id.
 */
using System;

namespace UiPath.Semantic.Activities.Models
{
	internal class WorkdayConfig
	{
		public WorkdayMatchData[] MatchData { get; set; } = Array.Empty<WorkdayMatchData>();

		public string MultiSelectSelectionContainerSelector { get; set; } = "<webctrl tag='ul' data-automation-id='selectedItemList' />";

		public string MultiSelectItemSelector { get; set; } = "<webctrl tag='li' data-automation-id='menuItem' />";

		public string PopupSelectorTemplate { get; set; } = "<webctrl data-automation-widget='wd-popup' popup-id='{0}' />";

		public string PopupLoadingSelector { get; set; } = "<webctrl aria-busy='true' />";

		public string PopupIdAttribute { get; set; } = "data-uxi-anchor-target-id";

		public string GetPopupSelector(string id)
		{
			// The id fills {0}: id "p1" gives "<webctrl data-automation-widget='wd-popup'
			// popup-id='p1' />".
			return string.Format(PopupSelectorTemplate, id);
		}

		public string GetPopupLoadingSelector(string id)
		{
			// Appends the loading selector after the popup selector, giving a two-part selector
			// string with the popup first and the busy element second.
			return GetPopupSelector(id) + PopupLoadingSelector;
		}
	}
}
