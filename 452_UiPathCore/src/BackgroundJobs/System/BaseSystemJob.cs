/*
 * Base class for system jobs. It holds an injectable logger and setting manager. Subclasses pass
 * an already started task to RunSafeAsyncOperation, which waits for it, logs completion and logs a
 * failure without rethrowing.
 */
using Abp.BackgroundJobs;
using Abp.Configuration;
using Castle.Core.Logging;
using UiPath.Core.BackgroundJobs.Interfaces;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Threading;
using System;
using UiPath.Core.Resources;

namespace UiPath.Core.BackgroundJobs.System
{
    public abstract class BaseSystemJob : ISystemJob
    {
        public BaseSystemJob()
        {
            // The null logger lets logging calls run before property injection supplies a real
            // logger.
            Logger = NullLogger.Instance;
        }

        public ILogger Logger { get; set; }
        public ISettingManager SettingsManager { get; set; }

        public abstract void Execute(string args);
        protected void RunSafeAsyncOperation(Task t, string operationName)
        {
            try
            {
                // The task is already running when it arrives, so RunSync only waits for it. A
                // failure skips the completion log.
                AsyncHelper.RunSync(() => t);
                Logger.DebugFormat(LogTmpl.CompletedOperation, operationName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }
    }
}
