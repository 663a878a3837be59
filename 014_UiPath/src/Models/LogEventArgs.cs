/*
 * Event data for one log line, holding a timestamp, its HH:mm:ss form, a level, a one-line message
 * and a full display text. One constructor wraps plain text as both messages. The other parses a
 * JSON log entry: it builds the short message from the message field, rewrites the timestamp to
 * the short form and reads the level. It then strips the excluded keys and keeps the rest as
 * indented JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace UiPath.Models
{
    public class LogEventArgs : EventArgs
    {
        /// <summary>
        /// List of keys to exclude from the deserialized log messages
        /// </summary>
        private static List<string> ExcludedKeys = new List<string>()
        {
            "processName",
            "windowsIdentity",
            "machineName",
            "fingerprint"
        };

        public DateTime Timestamp { get; set; }

        public string ShortTimestamp { get; set; }

        public LogLevel Level { get; set; }

        public string ShortMessage { get; set; }

        public string FormattedMessage { get; set; }

        public LogEventArgs(DateTime timestamp, string message, LogLevel level)
        {
            Timestamp = timestamp;
            ShortTimestamp = timestamp.ToString("HH:mm:ss");
            Level = level;
            ShortMessage = FormattedMessage = message;
        }

        /// <summary>
        /// Any parse error is traced and not rethrown, leaving whatever properties were set before
        /// it. Null or malformed input can therefore leave FormattedMessage null and Timestamp and
        /// Level at their defaults.
        /// </summary>
        public LogEventArgs(string json)
        {
            try
            {
                // message is a JSON string and we'll display its contents more user-friendly
                var jsonObject = JsonConvert.DeserializeObject<JObject>(json);

                if (jsonObject == null)
                {
                    return;
                }

                ShortMessage = GetShortMessage(jsonObject);

                if (jsonObject["timeStamp"] != null)
                {
                    Timestamp = DateTime.Parse(jsonObject["timeStamp"].ToString());
                    ShortTimestamp = Timestamp.ToString("HH:mm:ss");
                    // The displayed JSON shows the short time, e.g. 14:05:09, instead of the full
                    // stamp.
                    jsonObject["timeStamp"] = ShortTimestamp;
                }

                if (jsonObject["level"] != null)
                {
                    LogLevel level = LogLevel.Information;
                    // Parsing is by enum name. An unknown value leaves Level at its default rather
                    // than Information, since Level is only assigned on success.
                    if (Enum.TryParse<LogLevel>(jsonObject["level"].ToString(), out level))
                    {
                        Level = level;
                    }
                }

                foreach (var excludedKey in ExcludedKeys)
                {
                    try
                    {
                        jsonObject.Remove(excludedKey);
                    }
                    catch
                    {
                    }
                }

                FormattedMessage = jsonObject.ToString(Formatting.Indented);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }

        /// <summary>
        /// Buils a short string message from the json contents
        /// </summary>
        private string GetShortMessage(JObject jsonObject)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                // Example:
                // {"message":{"DisplayName":"Click","State":"Closed"},"totalExecutionTime":"00:00:02"}
                // gives "Click Closed  in: 00:00:02", with two spaces because the State text
                // already ends in a space before " in:". A plain string message is copied as is.
                // Errors are traced and the text built so far is returned.
                if (!jsonObject.TryGetValue("message", out JToken message))
                {
                    return string.Empty;
                }

                if (!message.HasValues)
                {
                    sb.Append(message);
                }
                else
                {
                    if (message["DisplayName"] != null)
                    {
                        sb.Append($"{message["DisplayName"]} ");
                    }
                    if (message["State"] != null)
                    {
                        sb.Append($"{message["State"]} ");
                    }
                }

                if (jsonObject["totalExecutionTime"] != null)
                {
                    sb.AppendFormat(" in: {0}", jsonObject["totalExecutionTime"]);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return sb.ToString().Trim();
        }
    }
}
