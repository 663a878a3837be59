// Stand-in for the UI-automation library's computer-vision models and client contract (see the csproj): what part
// 275 sends to and reads from the computer-vision server. The server can't be had here: its client is a contract
// that the host hands in.
using System.Drawing;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models.CV;

namespace UiPath.UIAutomationNext.Models.CV
{
    /// <summary>What the computer-vision server is asked to find.</summary>
    public enum CvAnalysisType { None, UIControl, OCR, Ocr, Labels, ShapesAndText, Table, Tables }

    /// <summary>Who asks the computer-vision server.</summary>
    public enum CVConsumer { Semantic }

    /// <summary>The common part of the computer-vision elements: where they are.</summary>
    public class CoreElementData
    {
        public Rectangle Rectangle { get; set; }
    }

    /// <summary>A control that the computer-vision server found.</summary>
    public class CvElementData : CoreElementData
    {
        public VisionCategoryType CategoryType { get; set; }

        public VisionConfidenceType ConfidenceType { get; set; }

        public CvFlagType Flag { get; set; }

        /// <summary>A copy of the element at another place.</summary>
        public CvElementData Clone(Rectangle rectangle) =>
            new CvElementData { Rectangle = rectangle, CategoryType = CategoryType, ConfidenceType = ConfidenceType, Flag = Flag };
    }

    /// <summary>A text that the computer-vision server read.</summary>
    public class OcrElementData : CoreElementData
    {
        public string Text { get; set; }
    }

    /// <summary>A table that the computer-vision server found: its area and its rows' areas.</summary>
    public class CvTableData
    {
        public Rectangle Area { get; set; }

        public IList<Rectangle> Rows { get; set; } = new List<Rectangle>();

        /// <summary>A copy of the table moved by the offset.</summary>
        public CvTableData Offset(Point offset) =>
            new CvTableData { Area = Area.OffsetWith(offset), Rows = Rows.Select(row => row.OffsetWith(offset)).ToList() };
    }

    /// <summary>An element and the words that label it.</summary>
    public class CvAnchorRelation
    {
        public CoreElementData Target { get; set; }

        public IList<IWordInfo> Anchors { get; set; } = new List<IWordInfo>();
    }

    /// <summary>A request to the computer-vision server.</summary>
    public interface ICvAnalysisRequest
    {
        CvAnalysisType AnalysisType { get; }

        ImageData ImageData { get; }

        ServerSettings ServerSettings { get; }

        IDictionary<string, string> RequestHeaders { get; }

        CVConsumer Consumer { get; }
    }

    /// <summary>A request to the computer-vision server.</summary>
    public class CvAnalysisRequest : ICvAnalysisRequest
    {
        public CvAnalysisType AnalysisType { get; set; }

        public ImageData ImageData { get; set; }

        public ServerSettings ServerSettings { get; set; }

        public IDictionary<string, string> RequestHeaders { get; set; } = new Dictionary<string, string>();

        public CVConsumer Consumer { get; set; }
    }

    /// <summary>An image sent to the computer-vision server, with the screen's DPI scale it was taken at.</summary>
    public class ImageData
    {
        public ImageData(Image image, double dpi)
        {
            Image = image;
            Dpi = dpi;
        }

        public Image Image { get; }

        public double Dpi { get; }
    }

    /// <summary>The computer-vision server's address and its key (null for none).</summary>
    public class ServerSettings
    {
        public ServerSettings(string url, string apiKey)
        {
            Url = url;
            ApiKey = apiKey;
        }

        public string Url { get; }

        public string ApiKey { get; }
    }

    /// <summary>Reads the answers of the computer-vision server.</summary>
    public static class CvAnalysisResponseExtensions
    {
        /// <summary>The words that lie inside the area, in reading order, joined by spaces.</summary>
        public static string GetMergedWordByArea(this UiPath.UIAutomationNext.Contracts.ICvAnalysisResponse response, Rectangle area) =>
            string.Join(" ", (response?.WordInfos ?? Enumerable.Empty<IWordInfo>())
                .Where(word => word != null && !word.Area.IsEmpty && area.Contains(word.Area))
                .OrderByRow(word => word.Area)
                .Select(word => word.Text));
    }
}

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>The answer of a computer-vision analysis; Error is the HTTP status of a failed one.</summary>
    public interface ICvAnalysisResponse
    {
        System.Net.HttpStatusCode? Error { get; }

        /// <summary>Seconds to wait before asking again, when the server says so.</summary>
        double? RetryAfter { get; }

        IEnumerable<IWordInfo> WordInfos { get; }

        IEnumerable<CvElementData> CvElementData { get; }

        IEnumerable<CvTableData> Tables { get; }

        IEnumerable<CvAnchorRelation> AnchorRelations { get; }
    }

    /// <summary>The computer-vision server's client.</summary>
    public interface ICvClientService
    {
        Task<ICvAnalysisResponse> DetectControlsAsync(ICvAnalysisRequest request, CancellationToken token);
    }
}
