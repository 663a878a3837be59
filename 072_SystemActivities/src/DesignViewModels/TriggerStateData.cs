/*
 * Data carrier for a trigger's state: tenant, trigger and session ids, a string-to-string
 * execution log, and an exception message and details.
 */
using System.Collections.Generic;

namespace System.Activities.DesignViewModels
{
    public class DictionaryTestTriggerState : Dictionary<string, string>
    {
    }

    public class TriggerStateData
    {
        public string TenantId { get; set; }
        public string TriggerId { get; set; }
        public string SessionId { get; set; }
        public DictionaryTestTriggerState ExecutionLog { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionDetails { get; set; }
    }
}
