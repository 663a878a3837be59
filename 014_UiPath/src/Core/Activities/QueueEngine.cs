/*
 * Builds the JSON request bodies for queue calls (adding an item, adding or fetching a
 * transaction, setting an item's result or progress) and turns a JSON queue item response back
 * into a QueueItem. Each builder fills a fresh JObject through dynamic property assignment,
 * sometimes through the shared private helpers for dates, output and status, and then wraps it
 * under one top-level key such as itemData, transactionData or transactionResult. The class keeps
 * no state, so calls are independent and can come in any order.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Core.Activities
{
    internal static class QueueEngine
    {
        /// <summary>
        /// Dates are added only when set and are sent in UTC, and the item fields go into
        /// SpecificContent.
        /// </summary>
        public static JObject BuildAddQueueItemContent(
            string queueName, string priority, Dictionary<string, object> itemInformation,
            string reference, DateTime deferDate, DateTime dueDate)
        {
            dynamic jsonTransactionData = new JObject();
            AddDatePriority(deferDate, dueDate, jsonTransactionData);
            jsonTransactionData.Priority = priority;
            jsonTransactionData.Name = queueName;
            JObject jObject = new JObject();
            foreach (KeyValuePair<string, object> keyValuePair in itemInformation)
            {
                if (keyValuePair.Value is string)
                {
                    var dataType = new JProperty(keyValuePair.Key + "@odata.type", "#String");
                    jObject.Add(dataType);
                }

                JProperty inputProperty = null;
                // GenericValue is sent as its ToString text, and any other value is converted to a
                // token by Json.NET through the JProperty constructor.
                if (keyValuePair.Value is GenericValue)
                    inputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value.ToString());
                else
                    inputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value);

                jObject.Add(inputProperty);
            }

            jsonTransactionData.SpecificContent = jObject;
            // A null or empty reference leaves the Reference property out entirely rather than
            // sending an empty value.
            if (!string.IsNullOrEmpty(reference)) jsonTransactionData.Reference = reference;
            var responseAsJson = new JObject
            {
                ["itemData"] = jsonTransactionData
            };

            return responseAsJson;
        }

        /// <summary>
        /// Maps the values the same way as BuildAddQueueItemContent but adds no type annotations or
        /// dates, and it identifies the robot through RobotIdentifier.
        /// </summary>
        public static JObject BuildAddTransactionItemContent(
            string queueName, string robotKey, Dictionary<string, object> transactionInfo, string reference)
        {
            dynamic jsonTransactionData = new JObject();
            jsonTransactionData.Name = queueName;
            jsonTransactionData.RobotIdentifier = robotKey;

            JObject jObject = new JObject();
            foreach (KeyValuePair<string, object> keyValuePair in transactionInfo)
            {
                JProperty inputProperty = null;
                if (keyValuePair.Value is GenericValue)
                    inputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value.ToString());
                else
                    inputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value);

                jObject.Add(inputProperty);
            }

            jsonTransactionData.SpecificContent = jObject;
            if (!string.IsNullOrEmpty(reference)) jsonTransactionData.Reference = reference;
            var responseAsJson = new JObject
            {
                ["transactionData"] = jsonTransactionData
            };

            return responseAsJson;
        }

        /// <summary>
        /// The request carries only the queue name and robot key, under the same transactionData
        /// key that BuildAddTransactionItemContent uses.
        /// </summary>
        public static JObject BuildGetTransactionItemContent(string queueName, string robotKey)
        {
            dynamic jsonTransactionData = new JObject();
            jsonTransactionData.Name = queueName;
            jsonTransactionData.RobotIdentifier = robotKey;

            var transactionRequest = new JObject
            {
                ["transactionData"] = jsonTransactionData
            };
            return transactionRequest;
        }

        /// <summary>
        /// Returns null when the response deserializes to null, such as the text "null".
        /// QueueDefinitionId, Id, a retry number and SpecificContent must be present and parseable,
        /// otherwise the calls to ToString or Parse throw.
        /// </summary>
        public static QueueItem GetQueueItem(string queueName, string response)
        {
            var jsonResponse = JsonConvert.DeserializeObject<JObject>(response);
            if (jsonResponse != null)
            {
                var queueItem = new QueueItem();
                queueItem.QueueDefinitionId = long.Parse(jsonResponse["QueueDefinitionId"].ToString());
                queueItem.Id = long.Parse(jsonResponse["Id"].ToString());
                queueItem.Reference = jsonResponse["Reference"]?.ToString();
                // Reads RetryNo first and falls back to RetryNumber, so either name is accepted.
                var preRetryNo = jsonResponse["RetryNo"] ?? jsonResponse["RetryNumber"];
                queueItem.RetryNo = int.Parse(preRetryNo.ToString());
                if (jsonResponse["Key"] != null) queueItem.ItemKey = Guid.Parse(jsonResponse["Key"].ToString());
                // Status and Priority are matched case-insensitively, and a missing or unknown
                // value leaves the property at its default.
                if (Enum.TryParse(jsonResponse["Status"]?.ToString(), true, out QueueItemStatus status))
                    queueItem.Status = status;
                if (Enum.TryParse(jsonResponse["Priority"]?.ToString(), true, out QueueItemPriority priority))
                    queueItem.Priority = priority;
                queueItem.RowVersion = jsonResponse["RowVersion"]?.ToObject<byte[]>();
                queueItem.ProcessingException = jsonResponse["ProcessingException"]?.ToObject<ProcessingException>();
                queueItem.Progress = jsonResponse["Progress"]?.ToString();
                // A StartProcessing value that cannot convert to DateTime is swallowed, leaving
                // StartTransactionTime unset instead of failing the whole parse.
                if (jsonResponse["StartProcessing"] != null)
                {
                    try
                    {
                        queueItem.StartTransactionTime = jsonResponse["StartProcessing"]?.ToObject<DateTime>();
                    }
                    catch
                    {
                    }
                }

                queueItem.QueueName = queueName;
                // SpecificContent is read back from its JSON text, so nested objects or arrays
                // come out as Json.NET tokens, not as plain CLR collections.
                queueItem.SpecificContent = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonResponse["SpecificContent"].ToString());
                return queueItem;
            }

            return null;
        }

        /// <summary>
        /// Dates, output and status are all written onto one object, which is then nested under
        /// transactionResult.
        /// </summary>
        public static JObject BuildSetQueueItemStatus(
            DateTime deferDate, DateTime dueDate, Dictionary<string, object> output,
            ProcessingStatus status, string reason, string details, ErrorType errorType,
            string associatedFilePath)
        {
            dynamic jsonTransactionData = new JObject();
            AddDatePriority(deferDate, dueDate, jsonTransactionData);
            AddOutput(output, jsonTransactionData);
            AddStatus(status, reason, details, errorType, associatedFilePath, jsonTransactionData);
            var transactionRequest = new JObject
            {
                ["transactionResult"] = jsonTransactionData
            };

            return transactionRequest;
        }

        /// <summary>
        /// The progress string is sent as is, and null is serialized as a JSON null.
        /// </summary>
        public static JObject BuildSetQueueItemProgress(string progress)
        {
            var transactionRequest = new JObject
            {
                ["progress"] = progress
            };
            return transactionRequest;
        }

        private static void AddOutput(Dictionary<string, object> output, dynamic transactionResult)
        {
            // A null or empty dictionary adds no Output property at all.
            if (output == null || output.Count == 0) return;
            JObject jObject = new JObject();
            foreach (KeyValuePair<string, object> keyValuePair in output)
            {
                JProperty outputProperty = null;
                if (keyValuePair.Value is GenericValue)
                    outputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value.ToString());
                else
                    outputProperty = new JProperty(keyValuePair.Key, keyValuePair.Value);

                jObject.Add(outputProperty);
            }

            transactionResult.Output = jObject;
        }

        private static void AddStatus(
            ProcessingStatus status, string reason, string details, ErrorType errorType,
            string associatedFilePath, dynamic transactionResult)
        {
            // On success only IsSuccessful is written, and reason, details, error type and file
            // path are ignored.
            if (status == ProcessingStatus.Successful)
            {
                transactionResult.IsSuccessful = true;
                return;
            }

            transactionResult.IsSuccessful = false;

            dynamic processingException = new JObject();
            processingException.Reason = reason;
            if (!string.IsNullOrWhiteSpace(details)) processingException.Details = details;

            // Any ErrorType other than Application is reported as BusinessException.
            processingException.Type = errorType == ErrorType.Application
                                           ? "ApplicationException"
                                           : "BusinessException";

            // The file path is sent only when it holds something other than whitespace, the same
            // rule used for details.
            if (!string.IsNullOrWhiteSpace(associatedFilePath))
                processingException.AssociatedImageFilePath = associatedFilePath;

            transactionResult.ProcessingException = processingException;
        }

        private static void AddDatePriority(DateTime deferDate, DateTime dueDate, dynamic jsonTransactionData)
        {
            // default(DateTime) marks an unset date. ToUniversalTime treats Unspecified or Local
            // values as local time, so 10:00 local at UTC+2 is sent as 08:00 UTC.
            if (deferDate != default(DateTime)) jsonTransactionData.DeferDate = deferDate.ToUniversalTime();
            if (dueDate != default(DateTime)) jsonTransactionData.DueDate = dueDate.ToUniversalTime();
        }
    }
}
