using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Vision.Hosting;
using UiPath.Vision.OCR;

namespace UiPath.Vision.Core.OCR
{
    /// <summary>
    /// Sends OCR calls to a host process. A fault from the host comes back as an
    /// <see cref="OCRException"/> with the code the host named, else EngineError.
    /// </summary>
    public class VisionClient
    {
        private readonly LocalHostClient _hostClient;

        public VisionClient(LocalHostClient hostClient)
        {
            _hostClient = hostClient ?? throw new ArgumentNullException(nameof(hostClient));
        }

        public async Task<OCROutput> ScrapeAsync(OCRInput ocrInput, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var proxy = _hostClient.CreateServiceProxy();
            try
            {
                return await proxy.ScrapeAsync(ocrInput).ConfigureAwait(false);
            }
            catch (FaultException e)
            {
                if (Enum.TryParse(e.Message, out OCRResultCode code))
                {
                    if (code == OCRResultCode.OCRCancelled)
                        throw new OperationCanceledException(e.Message, e);
                    throw new OCRException(code);
                }
                throw new OCRException(OCRResultCode.EngineError, e.Message);
            }
            finally
            {
                _hostClient.ReleaseProxy(proxy);
            }
        }
    }
}
