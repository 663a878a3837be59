/*
 * Builds indicate operations whose outcome is already known when they are created. Status, message
 * and result are fixed at construction through private init setters, and WaitForCompletionAsync
 * returns an already completed task. The Success factories set the success code. The Fail
 * factories refuse the success code and attach either the caller's message or one mapped from the
 * status through GetStatusMessage.
 */
using System;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services
{
    internal record IndicateOperation : IIndicateOperation
    {
        private readonly string _operationId;

        /// <summary>
        /// Record equality starts with this type check and then compares the ID, status code,
        /// message and execution result.
        /// </summary>
        protected virtual Type EqualityContract
        {
            get
            {
                return typeof(IndicateOperation);
            }
        }

        private IndicateOperation(string operationId)
        {
            _operationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
        }

        public string Id 
        { 
            get
            {
                return _operationId;
            } 
        }

        public IndicateOperationStatusCode StatusCode 
        { 
            get; 
            private init; 
        }

        public string StatusMessage 
        { 
            get; 
            private init; 
        }

        public SchemaMatchingExecutionResult ExecutionResult 
        { 
            get; 
            private init; 
        }

        public Task WaitForCompletionAsync()
        {
            return Task.CompletedTask;
        }

        public static IIndicateOperation Success(string operationId)
        {
            // No result is attached here, so ExecutionResult stays null and the message is an
            // empty string.
            return new IndicateOperation(operationId)
            {
                StatusCode = IndicateOperationStatusCode.Success,
                StatusMessage = string.Empty
            };
        }

        public static IIndicateOperation Success(string operationId, SchemaMatchingExecutionResult executionResult)
        {
            // The message is copied from the result, so a null executionResult throws a
            // NullReferenceException here.
            return new IndicateOperation(operationId)
            {
                StatusCode = IndicateOperationStatusCode.Success,
                ExecutionResult = executionResult,
                StatusMessage = executionResult.StatusMessage
            };
        }

        public static IIndicateOperation Fail(string operationId, IndicateOperationStatusCode status)
        {
            // For example, Fail(id, Canceled) produces the localized operation-canceled text as
            // its message.
            return Fail(operationId, status, GetStatusMessage(status));
        }

        public static IIndicateOperation Fail(string operationId, IndicateOperationStatusCode status, string message)
        {
            // A failure built with the success code would report success together with a failure
            // message, so it is rejected before any instance is built.
            if (status == IndicateOperationStatusCode.Success)
            {
                throw new InvalidOperationException();
            }

            return new IndicateOperation(operationId)
            {
                StatusCode = status,
                StatusMessage = message
            };
        }

        private static string GetStatusMessage(IndicateOperationStatusCode status)
        {
            // Each listed failure code maps to its own localized resource string, and any code not
            // listed gets the generic unable-to-perform text.
            return (status switch
            {
                IndicateOperationStatusCode.Success => string.Empty,
                IndicateOperationStatusCode.Canceled => UiPath_UIAutomationNext.OperationCanceled,
                IndicateOperationStatusCode.Error => UiPath_UIAutomationNext.ExecutionFailed,
                IndicateOperationStatusCode.ErrorDetectionFailedException => UiPath_UIAutomationNext.DetectionFailed,
                IndicateOperationStatusCode.ErrorMatchingFailedException => UiPath_UIAutomationNext.MatchingFailed,
                IndicateOperationStatusCode.ErrorApplicationValidationFailedException => UiPath_UIAutomationNext.ApplicationValidationFailed,
                _ => UiPath_UIAutomationNext.UnableToPerformOperation,
            });
        }
    }
}
