/*
 * Holds dropdown and calendar loading timeouts in milliseconds, defaulting to 5000, 750 and 100.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class WebConfig
	{
		public int DropdownMaxLoadingTimeoutMs { get; set; } = 5000;

		public int DropdownMinLoadingTimeoutMs { get; set; } = 750;

		public int CalendarMaxLoadingTimeoutMs { get; set; } = 100;
	}
}
