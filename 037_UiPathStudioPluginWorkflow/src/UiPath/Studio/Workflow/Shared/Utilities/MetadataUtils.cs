using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Workflow.Shared.Services;

namespace UiPath.Studio.Workflow.Shared.Utilities
{
    /// <summary>
    /// Runs work that reads the designer's metadata store, again after a delay when it fails
    /// while the store is being changed on another thread (an InvalidOperationException), or with
    /// one of the given exceptions. With a memory watchdog, no retry starts while memory is low.
    /// </summary>
    public class MetadataUtils
    {
        private const int DefaultRetries = 3;
        private const int DefaultDelayMilliseconds = 500;
        private readonly IReadOnlyCollection<Type> _retriedExceptions;
        private readonly MemoryWatchdog _memoryWatchdog;

        public MetadataUtils(MemoryWatchdog memoryWatchdog, params Type[] additionalExceptions)
            : this(additionalExceptions, memoryWatchdog)
        {
        }

        public MetadataUtils(IEnumerable<Type> additionalExceptions, MemoryWatchdog memoryWatchdog)
        {
            _retriedExceptions = new[] { typeof(InvalidOperationException) }.Concat(additionalExceptions ?? Enumerable.Empty<Type>()).ToList();
            _memoryWatchdog = memoryWatchdog;
        }

        public Task ExecuteWithMetadataStoreExceptionRetryAsync(Action action) =>
            ExecuteWithMetadataStoreExceptionRetry(action, true, DefaultRetries, DefaultDelayMilliseconds);

        /// <summary>
        /// Runs the action, and again up to retries times after delayMilliseconds while it fails
        /// with a retried exception. The last failure is thrown when rethrowLastFailure is set, else
        /// it is traced and dropped.
        /// </summary>
        public async Task ExecuteWithMetadataStoreExceptionRetry(Action action, bool rethrowLastFailure, int retries, int delayMilliseconds)
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception ex) when (IsRetried(ex))
                {
                    if (attempt >= retries || _memoryWatchdog?.IsMemoryLow == true)
                    {
                        if (rethrowLastFailure)
                        {
                            throw;
                        }

                        System.Diagnostics.Trace.TraceWarning($"{nameof(MetadataUtils)}: gave up after {attempt + 1} attempts: {ex}");
                        return;
                    }
                }

                await Task.Delay(delayMilliseconds);
            }
        }

        private bool IsRetried(Exception ex) => _retriedExceptions.Any(type => type.IsInstanceOfType(ex));
    }
}
