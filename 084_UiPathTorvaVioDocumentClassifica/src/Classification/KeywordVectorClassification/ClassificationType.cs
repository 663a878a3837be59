/*
 * Chooses between classifying the full document or only its first page.
 */
namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification
{
    internal enum ClassificationType
    {
        FullDocument,
        FirstPage
    }
}
