using System;
using System.Collections.Generic;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.SourceControl.Shared.Models
{
    /// <summary>
    /// One entry of a provider's history: who committed what and when. Changes may be null when the
    /// provider fetches them only on demand.
    /// </summary>
    public class HistoryItem
    {
        public string Author { get; set; }

        public DateTime? Date { get; set; }

        public IReadOnlyCollection<IChange> Changes { get; set; }

        public string CommitMessage { get; set; }

        public string ShortMessage { get; set; }

        public Revision Revision { get; set; }

        public Revision ParentRevision { get; set; }
    }
}
