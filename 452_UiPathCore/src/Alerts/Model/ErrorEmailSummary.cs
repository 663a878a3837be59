/*
 * Plain container for a list of error e-mail items, a count, and start and end dates.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Core.Alerts.Model
{
    public class ErrorEmailSummary
    {
        public List<ErrorEmailItem> Items { get; set; }
        public int Count { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
