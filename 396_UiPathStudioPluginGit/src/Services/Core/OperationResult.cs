/*
 * Collects the paths an operation touched in a set, so paths added more than once are kept once.
 */
using System.Collections.Generic;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class OperationResult: IOperationResult
    {
        public HashSet<string> AffectedItems { get; } = new HashSet<string>();

        public void AddAffectedItems(IEnumerable<string> affectedItems)
        {
            affectedItems.ForEach(item => AffectedItems.Add(item));
        }
    }
}
