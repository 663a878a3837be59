/*
 * Holds a process id and an executor Guid, set only by the constructor and read-only outside the
 * class.
 */
using System;

namespace UiPath.Service.Messages
{
    public class AvailableMsgParams
    {
        public AvailableMsgParams(int processId, Guid executorId)
        {
            ProcessId = processId;
            ExecutorId = executorId;
        }

        public int ProcessId { get; private set; }
        public Guid ExecutorId { get; private set; }
    }
}
