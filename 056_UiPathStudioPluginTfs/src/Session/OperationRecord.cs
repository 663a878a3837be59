using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace UiPath.Studio.Plugin.Tfs.Session
{
    /// <summary>
    /// What the server's events reported during one session operation.
    /// </summary>
    public class OperationRecord
    {
        public List<PendingChange> NewChanges { get; } = new List<PendingChange>();

        public List<PendingChange> ProcessedChanges { get; } = new List<PendingChange>();

        public List<string> RetrievedFiles { get; } = new List<string>();

        public List<Exception> Exceptions { get; } = new List<Exception>();

        public List<Failure> Failures { get; } = new List<Failure>();

        public bool HasErrors => Exceptions.Count > 0 || Failures.Count > 0;

        public TfsOperationException CreateTfsOperationException()
        {
            var message = string.Join(Environment.NewLine, Exceptions.Select(e => e.Message).Concat(Failures.Select(f => f.Message)));
            return new TfsOperationException(message, this);
        }
    }
}
