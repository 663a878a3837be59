/*
 * Builds the designer template for ReadPDFWithOCR, so adding it to a workflow yields an instance
 * with DegreeOfParallelism preset.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Windows;
using UiPath.PDF.Activities.Attributes;
using UiPath.PDF.Activities.PDF;
namespace UiPath.PDF.Activities.PDF
{
    [LocalizedDisplayName("ReadPDFWithOCRNameDisplayName")]
    public sealed class ReadPDFWithOCRFactory : IActivityTemplateFactory<ReadPDFWithOCR>
    {
        public ReadPDFWithOCR Create(DependencyObject target, IDataObject dataObject)
        {
            // Both parameters go unused; only DegreeOfParallelism is set, to the literal -1, and
            // all other properties keep their defaults.
            return new ReadPDFWithOCR
            {
                DegreeOfParallelism = new InArgument<int>(-1)
            };
        }
    }
}
