using System.Collections.Concurrent;
using System.Threading.Tasks;
using NuGet.Common;

namespace UiPath.Service.Core
{
    /// <summary>
    /// A NuGet logger that keeps the messages of the errors logged to it.
    /// </summary>
    public class AggregateErrorsLogger : LoggerBase
    {
        public ConcurrentQueue<string> ErrorMessages { get; } = new ConcurrentQueue<string>();

        public override void Log(ILogMessage message)
        {
            if (message.Level == LogLevel.Error)
            {
                ErrorMessages.Enqueue(message.Message);
            }
        }

        public override Task LogAsync(ILogMessage message)
        {
            Log(message);
            return Task.CompletedTask;
        }
    }
}
