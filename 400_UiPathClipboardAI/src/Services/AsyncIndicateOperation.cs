/*
 * Wraps an in-flight mapper operation as an indicate operation whose status is read live from the
 * mapper's current result. Each property read goes to _mapperOperation.Result, so values can
 * change as the operation progresses, and callers that need final values should await
 * WaitForCompletionAsync first. Instances come only from Create, because the constructor is
 * private, and a null ID or mapper operation throws ArgumentNullException.
 */
using System;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services
{
    internal record AsyncIndicateOperation : IIndicateOperation
    {
        private readonly IMapperOperation _mapperOperation;
        private readonly string _operationId;

        /// <summary>
        /// Record equality checks this type first, so an instance never equals a different record
        /// type even when fields match; after that it compares the operation ID and the mapper
        /// operation.
        /// </summary>
        protected virtual Type EqualityContract
        {
            get
            {
                return typeof(AsyncIndicateOperation);
            }
        }

        private AsyncIndicateOperation(string operationId, IMapperOperation mapperOperation)
        {
            _operationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
            _mapperOperation = mapperOperation ?? throw new ArgumentNullException(nameof(mapperOperation));
        }

        public string Id 
        { 
            get
            {
                return _operationId;
            } 
        }

        public UiPath.Semantic.Activities.Enums.IndicateOperationStatusCode StatusCode
        { 
            get 
            {
                SchemaMatchingExecutionResult schemaMatchingExecutionResult = _mapperOperation.Result;
                // A null result is reported as Canceled, while StatusMessage falls back to the
                // generic unable-to-perform text for the same case.
                if (schemaMatchingExecutionResult == null)
                {
                    return UiPath.Semantic.Activities.Enums.IndicateOperationStatusCode.Canceled;
                }

                return schemaMatchingExecutionResult.StatusCode.ToIndicateOperationStatusCode();
            } 
        }

        public string StatusMessage 
        { 
            get 
            {
                return _mapperOperation.Result?.StatusMessage ?? UiPath_UIAutomationNext.UnableToPerformOperation;
            } 
        }

        public SchemaMatchingExecutionResult ExecutionResult 
        { 
            get
            {
                return _mapperOperation.Result;
            }
        }

        public Task WaitForCompletionAsync()
        {
            return _mapperOperation.WaitForCompletionAsync();
        }

        public static AsyncIndicateOperation Create(string operationId, IMapperOperation mapperOperation)
        {
            return new AsyncIndicateOperation(operationId, mapperOperation);
        }
    }
}
