using System.ServiceModel;
using System.Threading.Tasks;
using UiPath.Vision.OCR;

namespace UiPath.Vision.Hosting.Service
{
    /// <summary>
    /// What a host process offers over its pipe.
    /// </summary>
    [ServiceContract]
    public interface IHostService
    {
        [OperationContract]
        Task<OCROutput> ScrapeAsync(OCRInput ocrInput);

        /// <summary>Ends the host process; the caller sees the connection close.</summary>
        [OperationContract]
        void Shutdown();

        [OperationContract]
        bool Ping();

        /// <summary>Folders the host loads missing assemblies from.</summary>
        [OperationContract]
        void InitDependencies(string[] paths);
    }
}
