/*
 * Result exposing the affected items as a mutable HashSet of strings.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IOperationResult
	{
		HashSet<string> AffectedItems { get; }
	}
}
