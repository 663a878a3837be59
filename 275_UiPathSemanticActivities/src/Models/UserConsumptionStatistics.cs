/*
 * Holds consumption counters, usage and allocation for trial and logged-in use, the user type, and
 * whether units remain.
 */
using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models
{
	internal class UserConsumptionStatistics
	{
		public bool HasUnitsLeft { get; set; }

		public UserType UserType { get; set; }

		public long TrialUsage { get; set; }

		public long TrialAllocation { get; set; }

		public long LoggedInUsage { get; set; }

		public long LoggedInAllocation { get; set; }
	}
}
