/*
 * Carries what document extraction produced: the extracted data points, how many pages were
 * processed for extraction, a signature field count and a handwritten field count map. It does no
 * validation and stores the values as given.
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.Extraction;

namespace UiPath.TorvaVio.PositionBasedExtraction.OutCome
{
    internal class DocumentExtractionResult
    {
        /// <summary>
        /// Builds a fresh instance on every read, with no data points, zero counts and an empty
        /// handwritten map.
        /// </summary>
        public static DocumentExtractionResult Empty => new DocumentExtractionResult(ImmutableArray<DataPoint>.Empty, 0, 0, ImmutableDictionary<int,int>.Empty);
        public ImmutableArray<DataPoint> DataPoints { get; private set;}
        public int NbOfPagesProcessedForExtraction { get; private set; }
        public IImmutableDictionary<int, int> HandwrittenFieldCount { get; private set; }
        public int SignatureFieldCount { get; private set; }

        public DocumentExtractionResult(ImmutableArray<DataPoint> dataPoints, int nbOfPagesProcessedForExtraction,
                        int signatureFieldCount, IImmutableDictionary<int, int> handwrittenFieldCount)
        {
            DataPoints = dataPoints;
            NbOfPagesProcessedForExtraction = nbOfPagesProcessedForExtraction;
            SignatureFieldCount = signatureFieldCount;
            HandwrittenFieldCount = handwrittenFieldCount;
        }
    }
}
