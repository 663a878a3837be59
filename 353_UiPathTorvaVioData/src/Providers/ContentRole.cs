/*
 * Names the kinds of content kept for a document during processing.
 */
namespace UiPath.TorvaVio.Data.Providers
{
    internal enum ContentRole
    {
        Original,
        OptimizedPdf,
        SimpleDom,
        Results,
        ClassifierResults,
        ExceptionReport,
        Text,
        CustomSerializedData
    }
}
