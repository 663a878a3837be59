using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models
{
    /// <summary>
    /// An activity of a workflow, by its id reference (the IdRef that the workflow file keeps for it).
    /// </summary>
    public class ActivityId
    {
        private readonly string _idRef;

        public ActivityId(string idRef)
        {
            _idRef = idRef ?? throw new ArgumentNullException(nameof(idRef));
        }

        /// <summary>
        /// Equality is ordinal on the id reference, and the hash code is built from the same text.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ActivityId id && _idRef == id._idRef;
        }

        public override int GetHashCode()
        {
            return EqualityComparer<string>.Default.GetHashCode(_idRef);
        }

        public override string ToString()
        {
            return _idRef;
        }
    }
}
