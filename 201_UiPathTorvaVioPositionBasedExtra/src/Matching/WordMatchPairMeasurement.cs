/*
 * Groups a pair of word matches with a template distance, a page distance and an angle deviation,
 * all settable.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    internal class WordMatchPairMeasurement
    {
        public WordMatch Match1 { get; set; }
        public WordMatch Match2 { get; set; }
        public double DistanceInTemplate { get; set; }
        public double AngleDeviation { get; set; }
        public double DistanceInPage { get; set; }
    }
}
