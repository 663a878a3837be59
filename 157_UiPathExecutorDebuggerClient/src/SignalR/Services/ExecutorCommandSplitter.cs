/*
 * Cuts a JSON payload into pieces of at most 15,000 characters. Each piece is tagged with one
 * shared correlation id, its index and the total count, so the joiner can reassemble them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Executor.Debugger.Client.SignalR.Models;

namespace UiPath.Executor.Debugger.Client.SignalR.Services
{
    public class ExecutorCommandSplitter : IExecutorCommandSplitter
    {
        public const int MaxMessageSizeInChars = 15_000;

        public bool ShouldSplit(string fullJson) => fullJson.Length > MaxMessageSizeInChars;

        public IEnumerable<PartialExecutorCommand> Split(ExecutorCommandType commandType, string fullJson)
        {
            // The parts are listed first because every piece must carry the total count. The GUID
            // is made when enumeration starts, so enumerating twice yields two separate groups.
            var jsonParts = SplitJson(fullJson).ToList();
            var correlationId = Guid.NewGuid();
            for(int i = 0; i < jsonParts.Count; i++)
            {
                yield return new PartialExecutorCommand
                {
                    CorrelationId = correlationId,
                    ExecutorCommandType = commandType,
                    Index = i,
                    Count = jsonParts.Count,
                    PartialRawData = jsonParts[i]
                };
            }
        }

        private static IEnumerable<string> SplitJson(string fullJson)
        {
            if(!string.IsNullOrEmpty(fullJson))
            {
                // Example: 40,000 characters give two full pieces plus a 10,000-character tail;
                // exactly 30,000 give two pieces and no tail.
                int partsCount = fullJson.Length / MaxMessageSizeInChars;
                for(int i = 0; i < partsCount; i++)
                {
                    yield return fullJson.Substring(i * MaxMessageSizeInChars, MaxMessageSizeInChars);
                }
                if(fullJson.Length > partsCount  * MaxMessageSizeInChars)
                {
                    yield return fullJson.Substring(partsCount * MaxMessageSizeInChars);
                }
            }
            else
            {
                // A null or empty payload still yields one piece, so the receiver gets a group of
                // count 1.
                yield return fullJson;
            }
        }
    }
}
