/*
 * Data holder for a branch checkout outcome: a success flag, the affected files, and the paths
 * listed as overwrite conflicts.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    using System.Collections.Generic;

    public class CheckoutBranchResult : ICheckoutBranchResult
    {
        public IReadOnlyCollection<string> AffectedFiles { get; set; }

        public IReadOnlyCollection<string> OverwriteConflicts { get; set; }

        public bool Success { get; set; }
    }
}
