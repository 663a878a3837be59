/*
 * One match entry: an automation id stored with an element type, date-time type and component
 * type, and a select type.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Models
{
	internal class WorkdayMatchData
	{
		public string AutomationId { get; set; }

		public UIElementType ElementType { get; set; }

		public DateTimeType DateTimeType { get; set; }

		public DateTimeComponentType DateTimeComponentType { get; set; }

		public WorkdaySelectType SelectType { get; set; }
	}
}
