/*
 * Input to one CV analysis: the image payload, the server to use, and the analysis kinds
 * requested.
 */
namespace UiPath.CV.Services
{
    public interface ICvAnalysisRequest
    {
        Client.ImageData ImageData { get; }

        Client.ServerSettings ServerSettings { get; }

        CvAnalysisType AnalysisType { get; }
    }
}
