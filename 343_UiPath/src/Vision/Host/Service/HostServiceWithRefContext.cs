/*
 * Answers OCR requests by passing the subclass's engine factory to the shared OCR runner, and
 * tracks activity so the host can close itself when unused. Each call gets a new instance, so the
 * reference count, stopwatch and lock are static and shared by all calls. Engine failures are
 * logged and rethrown as faults that carry only a message.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using UiPath.Vision.Core;
using UiPath.Vision.Core.OCR;
using UiPath.Vision.Core.Shared.OCR.Engine;
using UiPath.Vision.Hosting.Service;
using UiPath.Vision.OCR;

namespace UiPath.Vision.Host.Service
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    internal abstract class HostServiceWithRefContext : IHostService
    {
        private const int ShutdownExitCode = 1;

        private static readonly TimeSpan s_autoCloseIdleTime = TimeSpan.FromMinutes(1);
        private static readonly Stopwatch s_idleStopwatch = Stopwatch.StartNew();
        private static readonly object s_syncObject = new object();
        private static int s_sRefCount;

        protected abstract IEngineFactory EngineFactory { get; }

        /// <summary>
        /// Counts one in-flight scrape for its lifetime, and restarts the stopwatch on both entry
        /// and exit so idle time is measured from the last activity.
        /// </summary>
        internal class RefContext : IDisposable
        {
            public RefContext()
            {
                lock (s_syncObject)
                {
                    ++s_sRefCount;
                    s_idleStopwatch.Restart();
                }
            }

            public void Dispose()
            {
                lock (s_syncObject)
                {
                    s_idleStopwatch.Restart();
                    --s_sRefCount;
                }
            }
        }

        public async Task<OCROutput> ScrapeAsync(OCRInput ocrInput)
        {
            using (new RefContext())
            {
                try
                {
                    // Cancellation becomes a fault holding the OCRCancelled code name and is
                    // logged only at Info, while other failures become faults holding the
                    // exception message and are logged as fatal.
                    return await OcrEngineRunner.ScrapeAsync(EngineFactory, ocrInput, CancellationToken.None);
                }
                catch (OperationCanceledException e)
                {
                    LogManager.GetCurrentClassLogger().Info(e);
                    throw new FaultException(OCRResultCode.OCRCancelled.ToString());
                }
                catch (OCRException e)
                {
                    LogManager.GetCurrentClassLogger().Fatal(e);
                    throw new FaultException(FormatErrorMessage(e.Message, e));
                }
                catch (Exception e)
                {
                    LogManager.GetCurrentClassLogger().Fatal(e, "Unhandled OCR engine exception");
                    throw new FaultException(FormatErrorMessage(e.Message, e));
                }
            }
        }

        private static string FormatErrorMessage(string message, Exception exception)
        {
            return message;
        }

        public void Shutdown()
        {
            Environment.Exit(ShutdownExitCode);
        }

        public bool Ping()
        {
            return true;
        }

        /// <summary>
        /// True only when more than a minute has passed since the last call started or finished and
        /// none is running; for example, a call ending at 0s makes this true from just after 60s.
        /// </summary>
        public static bool IsIdle()
        {
            lock (s_syncObject)
            {
                return s_idleStopwatch.Elapsed > s_autoCloseIdleTime && !(s_sRefCount > 0);
            }
        }

        public void InitDependencies(string[] paths)
        {
            AssemblyResolver.Init(paths);
        }

    }
}
