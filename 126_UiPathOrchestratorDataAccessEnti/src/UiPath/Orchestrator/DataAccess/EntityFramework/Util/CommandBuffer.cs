/*
 * Keeps command texts in order and joins them, one per line, into batches of up to a given count.
 */
using System.Collections.Generic;
using System.Text;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    internal class CommandBuffer
    {
        private readonly List<string> _commands = new List<string>();

        public void PushCommand(string text)
        {
            _commands.Add(text);
        }

        public IEnumerable<string> GetBatches(int batchSize)
        {
            var batch = new StringBuilder();

            int cmdCounter = 0;
            foreach (var command in _commands)
            {
                batch.AppendLine(command);
                cmdCounter++;
                // With batchSize 3, seven commands give batches of three, three and one; zero or
                // less gives one command per batch.
                if (cmdCounter >= batchSize)
                {
                    yield return batch.ToString();
                    batch.Clear();
                    cmdCounter = 0;
                }
            }
            // Flushes the last partial batch; an empty buffer yields nothing.
            if (batch.Length > 0)
            {
                yield return batch.ToString();
            }
            
        }
    }
}
