/*
 * Declares asynchronous submission of an exception report for an operation context, returning a
 * submit result typed to the report.
 */
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.DocumentUnderstanding.Contracts.Results;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.ValidationStation.Providers
{
    internal interface IExceptionHandler
    {
        Task<SubmitOperationResult<ExceptionReport>> SubmitExceptionReport(OperationContext context, ExceptionReport exceptionReport);
    }
}
