/*
 * Input for extracting unstructured data: a UI node, text and file path as possible sources, an
 * InputType, the schema both as an array of fields and as one CSV string, and a delay after.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    // DetectionData is ambiguous with the upcoming DetectionService
    [SuppressMessage("Naming", "CA1711:Identifiers should not have incorrect suffix")]
    internal interface IExtractUnstructuredDataData
    {
        IUiNodeX Node { get; }

        string Text { get; }

        string FilePath { get; }

        ExtractUnstructuredDataInputType InputType { get; }

        string[] Schema { get; }

        string SchemaAsCsvString { get; }

        int DelayAfter { get; }
    }
}
