/*
 * System background job that hands all of its work to an injected UiNotificationDistributer by
 * calling Distribute. If the distributer was never supplied, the run logs an error and ends early.
 * Any exception thrown during distribution is logged and not rethrown, so a failed run does not
 * reach the job runner.
 */
using System.Transactions;
using Abp.Configuration.Startup;
using Abp.Events.Bus.Handlers;
using Abp.Dependency;
using Castle.Core.Logging;
using UiPath.Core.Extensions;
using UiPath.Core.Alerts;
using UiPath.Core.Resources;
using UiPath.Core.Services.Alerts;


namespace UiPath.Core.BackgroundJobs.System
{
    public class NotificationDistributerJob : BaseSystemJob, ITransientDependency
    {
        /// <summary>
        /// Set through property injection, so it may be null; Execute checks for that first.
        /// </summary>
        public UiNotificationDistributer UiNotificationDistributer { get; set; }

        /// <summary>
        /// The args string is ignored.
        /// </summary>
        public override void Execute(string args)
        {
            if (UiNotificationDistributer == null)
            {
                Logger.Error("UiNotificationDistributer is null, cannot distribute notifications");
                return;
            }

            try
            {
                UiNotificationDistributer.Distribute();
                Logger.DebugFormat(LogTmpl.CompletedOperation, "DistributeNotifications");
            }
            catch (global::System.Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
