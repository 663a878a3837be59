/*
 * Carries the exceptions and failures gathered during one version control operation, so callers
 * can inspect them and decide whether the outcome is only a warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Session;

namespace UiPath.Studio.Plugin.Tfs
{
    [Serializable]
    public sealed class TfsOperationException : Exception
    {
        /// <summary>
        /// After deserialization, both sequences are replaced with empty ones whenever they are
        /// null, so the members below never see null.
        /// </summary>
        TfsOperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            if (Exceptions == null)
            {
                Exceptions = Enumerable.Empty<Exception>();
            }

            if (Failures == null)
            {
                Failures = Enumerable.Empty<Failure>();
            }
        }

        public TfsOperationException(string message, OperationRecord record = null, Exception innerException = null)
            : base(message, innerException)
        {
            // A missing record, or a record with null collections, yields empty sequences.
            Exceptions = record?.Exceptions ?? Enumerable.Empty<Exception>();
            Failures = record?.Failures ?? Enumerable.Empty<Failure>();
        }

        public bool IsWarning()
        {
            // A warning means every exception is a VersionControlException below Error level and
            // every failure has Warning severity. With no exceptions and no failures, both All
            // calls return true, so the result is true.
            return Exceptions.All(e => e is VersionControlException vce && vce.LogLevel != System.Diagnostics.EventLogEntryType.Error)
                   && Failures.All(f => f.Severity == SeverityType.Warning);
        }

        public IEnumerable<Exception> Exceptions { get; }
        public IEnumerable<Failure> Failures { get; }
    }
}
