/*
 * Base class for alert payloads stored as notification data. Each subclass builds Message from its
 * own fields and supplies a severity, a title, a target entity, and an email subject and body.
 * Message has a protected setter, so after JSON deserialization callers run CreateMessage to fill
 * it, as FromEntity and the distributer do. Email bodies come from Razor templates that render the
 * alert object itself.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using Newtonsoft.Json;
using RazorEngine;
using RazorEngine.Templating;
using System;
using System.IO;
using System.Web.Hosting;

namespace UiPath.Core.Alerts.Model
{
    public abstract class NotificationWithMessageData : NotificationData
    {
        /// <summary>
        /// CreateMessage sets this value; it is read-only to outside code.
        /// </summary>
        public string Message { get; protected set; }

        public DateTime ReportingTime { get; set; }

        public abstract void CreateMessage();

        public abstract NotificationSeverity GetSeverity();

        public abstract string GetTitle();

        /// <summary>
        /// return entity to distribute to
        /// </summary>
        public abstract EntityIdentifier GetEntityIdentifier();

        public abstract string GetEmailSubject();

        public abstract string GetEmailBody();

        /// <summary>
        /// Reads a stored notification's data back as the alert type recorded with it, with its
        /// message built; null when the data is no alert.
        /// </summary>
        public static NotificationWithMessageData FromEntity(NotificationInfo notificationInfo)
        {
            var type = notificationInfo.DataTypeName == null ? null : System.Type.GetType(notificationInfo.DataTypeName);
            var data = type == null ? null : JsonConvert.DeserializeObject(notificationInfo.Data, type) as NotificationWithMessageData;
            data?.CreateMessage();
            return data;
        }

        /// <summary>
        /// Reads Views/Templates/&lt;name&gt;.cshtml under the web root and compiles it into the
        /// Razor engine's cache under the template name, so later calls skip the file read. It then
        /// renders the template with this alert as its model; "JobStatus", for example, reads
        /// JobStatus.cshtml. When MapPath returns null, the file name stays relative to the
        /// process's working directory.
        /// </summary>
        protected string GetEmailBodyFromTemplate(string templateName) {
            if (!Engine.Razor.IsTemplateCached(templateName, null))
            {
                var templateText = File.ReadAllText(Path.Combine(HostingEnvironment.MapPath("~/Views/Templates/") ?? "", String.Format("{0}.cshtml", templateName)));
                Engine.Razor.Compile(templateText, templateName);
            }
            return Engine.Razor.Run(templateName, model: this);
        }
    }
}
