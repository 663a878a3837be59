/*
 * Marks a migration class with a flag saying whether applying it causes downtime.
 */
using System;

namespace UiPath.Orchestrator.DataAccess.Common
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DowntimeAttribute : Attribute
    {
        public DowntimeAttribute(bool causesDowntime)
        {
            CausesDowntime = causesDowntime;
        }

        public bool CausesDowntime { get; set; }
    }
}
