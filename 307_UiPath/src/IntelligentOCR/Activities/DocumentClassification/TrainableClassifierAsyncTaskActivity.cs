/*
 * Deprecated base that lets a classifier trainer also act as a classifier, exposing the classifier
 * output and document-type input hidden from the property grid.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Training;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    [System.Obsolete("TrainableClassifierAsyncTaskActivity has been deprecated. Implement either ClassifierAsyncTaskActivity or ClassifierTrainerAsyncTaskActivity instead.")]
    public abstract class TrainableClassifierAsyncTaskActivity : ClassifierTrainerAsyncTaskActivity, IClassifierActivity, IPersistedActivity
    {
        /// <summary>
        /// Both arguments are virtual, so derived activities can override them.
        /// </summary>
        [Browsable(false)]
        public virtual OutArgument<ClassifierResult> ClassifierResult { get; set; }

        [Browsable(false)]
        public virtual InArgument<ClassifierDocumentType[]> DocumentTypes { get; set; }
    }
}
