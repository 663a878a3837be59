/*
 * Holds a stored notification for an error e-mail and builds its text lazily. The first read of
 * Message deserializes Data into the type named by DataTypeName and regenerates the message from
 * it.
 */
using System;
using Abp.Notifications;
using Newtonsoft.Json;

namespace UiPath.Core.Alerts.Model
{
    public class ErrorEmailItem
    {
        private string _message;
        private bool _parsed;

        public string Data { get; set; }
        public string DataTypeName { get; set; }
        public DateTime CreationTime { get; set; }
        
        public NotificationSeverity Severity { get; set; }

        private void Parse()
        {
            try
            {
                var type = Type.GetType(DataTypeName);
                var notification =
                    JsonConvert.DeserializeObject(Data, type) as NotificationWithMessageData;
                
                // Data that does not deserialize to a NotificationWithMessageData leaves Message
                // null.
                if (notification == null) return;

                // The message has no public setter, so it is not read from the JSON: it is built again.
                notification.CreateMessage();
                _message = notification.Message;
            }
            finally
            {
                // This is set in finally, so a parse that throws is not retried: the exception
                // propagates once, and later reads return null.
                _parsed = true;
            }
        }

        public string Message
        {
            get
            {
                if (!_parsed) Parse();

                return _message;
            }
        }
    }
}
