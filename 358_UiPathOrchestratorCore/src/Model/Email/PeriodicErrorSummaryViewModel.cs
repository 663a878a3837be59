using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Model.Email
{
    /// <summary>
    /// The errors of a reporting window: their total count and the ones listed in the e-mail.
    /// </summary>
    public class PeriodicErrorSummaryViewModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int Count { get; set; }
        public List<PeriodicErrorSummaryItem> Items { get; set; }
    }
}
