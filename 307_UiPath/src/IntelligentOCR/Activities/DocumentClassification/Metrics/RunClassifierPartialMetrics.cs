/*
 * Holds the per-classifier numbers collected while a classification scope runs; timing and
 * requested-type counts are joined later by ScopeTelemetryService through ClassifierIndex.
 */
namespace UiPath.IntelligentOCR.Activities.DocumentClassification.Metrics
{
    internal class RunClassifierPartialMetrics
    {
        public RunClassifierPartialMetrics(string className, int pageCount, int docTypeCount, int classifierIndex)
        {
            ClassifierClassName = className;
            PageCount = pageCount;
            DocumentTypeCount = docTypeCount;
            // Position used to look up this classifier's requested type count and task run time in
            // the scope's arrays.
            ClassifierIndex = classifierIndex;
        }

        public string ClassifierClassName { get; }
        public int PageCount { get; }
        public int DocumentTypeCount { get; }
        public int ClassifierIndex { get; }
    }
}
