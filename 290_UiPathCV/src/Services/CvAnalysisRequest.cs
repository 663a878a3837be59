/*
 * Mutable request settings bundling the image, the server settings and an analysis type that
 * defaults to Controls.
 */
using UiPath.CV.Client;

namespace UiPath.CV.Services
{
    public class CvAnalysisRequest : ICvAnalysisRequest
    {
        public ImageData ImageData { get; set; }
        public ServerSettings ServerSettings { get; set; }
        public CvAnalysisType AnalysisType { get; set; } = CvAnalysisType.Controls;
    }
}
