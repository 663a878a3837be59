/*
 * Plain settable data recording why a queue item's processing failed; no logic or validation is
 * applied to any value, and the creation time may stay null.
 */
using System;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.Orchestrator.Application.Dto.Queues
{
    /// <summary>
    /// Why processing a queue item failed.
    /// </summary>
    public class ProcessingExceptionDto
    {
        public string Reason { get; set; }
        public string Details { get; set; }
        public ProcessingExceptionType Type { get; set; }
        public string AssociatedImageFilePath { get; set; }
        public DateTime? CreationTime { get; set; }
    }
}
