/*
 * Holds a find's chosen target together with the list of matching results.
 */
using System.Collections.Generic;
using UiPath.MobileAutomation.Contracts.Find;

namespace UiPath.MobileAutomation.Runtime.Models
{
	class TargetFindResult : ITargetFindResult
	{
		public ITargetResult Target { get; set; }
		public IList<ITargetResult> AllMatches { get; set; }
	}
}
