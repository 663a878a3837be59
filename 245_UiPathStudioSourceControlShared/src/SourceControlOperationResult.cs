/*
 * Reports whether a source control operation succeeded, together with the distinct set of items it
 * touched.
 */
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Shared
{
    public class SourceControlOperationResult
    {
        public bool Success { get; set; }
        public HashSet<string> AffectedItems { get; } = new HashSet<string>();
    }
}
