/*
 * Short string codes for three products: two form extractors and a keyword classifier.
 */
namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    static class DocumentUnderstandingProducts
    {
        public const string FormExtractor = "FE";
        public const string IntelligentFormExtractor = "IFE";
        public const string IntelligentKeywordClassifier = "IKC";
    }
}
