/*
 * Describes a selection: the current slide number, the total slide count and the selected
 * elements.
 */
using System.Collections.Generic;

namespace UiPath.Presentations.Activities.Design.Client.Contracts
{
	public interface IPowerPointRange
	{
		int SlideNumber { get; }
		int SlideCount { get; }
		IReadOnlyList<IPowerPointElement> Elements { get; }
	}
}
