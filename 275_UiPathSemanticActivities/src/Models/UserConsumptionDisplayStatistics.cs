/*
 * Holds a user's plan, a message to display and whether usage is unlimited.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
	internal class UserConsumptionDisplayStatistics
	{
		public UserType Plan { get; set; }

		public string Message { get; set; }

		public bool IsUnlimited { get; set; }
	}
}
