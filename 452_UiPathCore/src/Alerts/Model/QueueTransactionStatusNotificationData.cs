/*
 * Builds the alert for a queue item whose transaction failed. ProcessingExceptionTypeValue chooses
 * the wording, title and mail subject: ApplicationException gets the application-exception title
 * and a subject, and other values share the business-exception title. Severity is Error only when
 * an exception id is present and the type is ApplicationException; otherwise it is Warn. The
 * target entity is the queue item with id QueueItemId.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Model.Queues;
using UiPath.Core.Model.Queues.Enums;

namespace UiPath.Core.Alerts.Model
{
    public class QueueTransactionStatusNotificationData : NotificationWithMessageData
    {
        public static string QueueTransactionStatusFailedWithBusinessExceptionKey = "Queue.TransactionStatus.FailedWithBusinessException";
        public static string QueueTransactionStatusFailedWithAplicationExceptionKey = "Queue.TransactionStatus.FailedWithAplicationException";
        /// <summary>
        /// GetTitle below never returns this key.
        /// </summary>
        public static string QueueTransactionStatusAbandonedKey = "Queue.TransactionStatus.Abandoned";

        public long? ProcessingExceptionId { get; set; }

        /// <summary>
        /// The methods here read only the enum property ProcessingExceptionTypeValue, never this
        /// string.
        /// </summary>
        public string ProcessingExceptionType { get; set; }

        public UiPath.Core.Model.Queues.Enums.ProcessingExceptionType ProcessingExceptionTypeValue { get; set; }

        public long QueueItemId { get; set; }

        public Guid ItemKey { get; set; }

        public long QueueId { get; set; }

        public string QueueName { get; set; }

        public string RobotName { get; set; }

        public long? RobotId { get; set; }

        public string Reason { get; set; }

        public string Details { get; set; }

        public string AssociatedImageFilePath { get; set; }

        public override void CreateMessage()
        {
            // Only BusinessException is worded as such; every other value reads as "application
            // exception".
            var exceptionString = ProcessingExceptionTypeValue == UiPath.Core.Model.Queues.Enums.ProcessingExceptionType.BusinessException ? "business exception" : "application exception";
            Message = $"#transaction from #queue {QueueName} on #robot {RobotName} failed with {exceptionString}";
        }

        public override Abp.Notifications.NotificationSeverity GetSeverity()
        {
            // Both conditions must hold. An application exception whose ProcessingExceptionId is
            // null stays at Warn, so the distributer sends no mail for it even though its title is
            // the application-exception key.
            if (ProcessingExceptionId.HasValue && ProcessingExceptionTypeValue == UiPath.Core.Model.Queues.Enums.ProcessingExceptionType.ApplicationException)
            {
                return Abp.Notifications.NotificationSeverity.Error;
            }
            return Abp.Notifications.NotificationSeverity.Warn;
        }

        public override string GetTitle()
        {
            // Any value other than ApplicationException is titled as a business exception.
            if (ProcessingExceptionTypeValue == UiPath.Core.Model.Queues.Enums.ProcessingExceptionType.ApplicationException)
            {
                return QueueTransactionStatusFailedWithAplicationExceptionKey;
            }
            return QueueTransactionStatusFailedWithBusinessExceptionKey;
        }

        public override EntityIdentifier GetEntityIdentifier()
        {
            return new Abp.Domain.Entities.EntityIdentifier(typeof(UiQueueItem), QueueItemId);
        }

        public override string GetEmailSubject()
        {
            // Only application exceptions get a subject; business exceptions return null.
            var type = ProcessingExceptionTypeValue;
            if (type == UiPath.Core.Model.Queues.Enums.ProcessingExceptionType.ApplicationException)
            {
                return Resources.Messages.Alert_QueueTransactionFailedSubject;
            }
            return null;

        }

        public override string GetEmailBody()
        {
            return GetEmailBodyFromTemplate("QueueStatus");
        }
    }
}
