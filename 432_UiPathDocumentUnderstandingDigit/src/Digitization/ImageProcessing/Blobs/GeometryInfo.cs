/*
 * Carries the quadrilateral measurements ShapeDetector compares: interior angles in degrees,
 * parallel opposite-side pairs (0 to 2) and edge lengths.
 */
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal class GeometryInfo
    {
        public double[] AnglesBetweenEdges { get; set; }
        public int NumberOfParallelLinePairs { get; set; }
        /// <summary>
        /// Entry i is the length from vertex i to the previous vertex, wrapping around.
        /// </summary>
        public double[] Distances { get; set; }

        public GeometryInfo(double[] anglesBetweenEdges, int numberOfParallelLinePairs, double[] distances)
        {
            AnglesBetweenEdges = anglesBetweenEdges;
            NumberOfParallelLinePairs = numberOfParallelLinePairs;
            Distances = distances;
        }
    }
}
