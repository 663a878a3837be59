/*
 * Internal contract for asynchronously checking expression strings and getting their return types
 * against a deserializer context.
 */
using System;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IExpressionConfigurator
{
    /// <summary>
    /// evalType is optional and defaults to null.
    /// </summary>
    Task<bool> IsExpressionValidAsync(string expression, WorkflowDeserializerContext context, Type evalType = null);

    Task<Type> GetExpressionReturnTypeAsync(string expression, WorkflowDeserializerContext context, bool doThrow);
}
