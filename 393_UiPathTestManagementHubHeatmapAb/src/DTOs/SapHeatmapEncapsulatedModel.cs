/*
 * Pairs a transaction code and its label text with the final rating.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.DTOs
{
    public class SapHeatmapEncapsulatedModel
    {
        public double FinalRating { get; set; }
        public string Labels { get; set; } = string.Empty;
        public string TCode { get; set; } = string.Empty;
    }
}
