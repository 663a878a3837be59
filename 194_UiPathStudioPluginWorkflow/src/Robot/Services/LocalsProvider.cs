/*
 * Declares asynchronous debugger helpers: evaluating an expression, evaluating an assignment of
 * one expression to another, and fetching the locals dictionary. Each takes a cancellation token
 * that defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Robot.Models;

namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    internal interface IExpressionEvaluator
    {
        Task<ExpressionResult> EvaluateExpressionAsync(
            string expression,
            CancellationToken cancellationToken = default);

        Task<ExpressionResult> EvaluateAssignmentExpressionAsync(
            string toExpression,
            string fromExpression,
            CancellationToken cancellationToken = default);
    }

    internal interface ILocalsProvider
    {
        Task<LocalsDictionary> GetLocalsAsync(CancellationToken cancellationToken = default);
    }
}
