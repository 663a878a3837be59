/*
 * Contract for loading classification data and saving classification results and exception
 * reports; ClassificationResultsProvider implements it over the content store.
 */
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.ClassificationStation
{
    internal interface IClassificationResultsProvider
    {
        Task<ClassifierResult> GetClassificationData(OperationContext context);

        /// <summary>
        /// The provider in this document reports save failures through the returned result instead
        /// of throwing.
        /// </summary>
        Task<SubmitOperationResult<ClassifierResult>> SubmitClassificationData(OperationContext context, ClassifierResult classifierResult);

        Task<SubmitOperationResult<ExceptionReport>> SubmitExceptionReport(OperationContext context, ExceptionReport exceptionReport);
    }
}
