/*
 * Forwards host service calls to the WCF channel kept by the base class, which swaps in a new
 * channel when the current one faults. Scrape errors are logged and rethrown, ping and shutdown
 * errors are logged and absorbed, and shutdown always releases the channel and its factory.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using NLog;
using UiPath.Vision.OCR;
using UiPath.Vision.Core.OCR;

namespace UiPath.Vision.Hosting.Service
{
    internal class HostServiceProxy : HostServiceProxyBase<IHostService>, IServiceProxy, IHostService
    {
        internal HostServiceProxy(string endpointName)
            : base(endpointName)
        {
        }

        internal HostServiceProxy(string endpointName, Func<Binding> bindingFactory)
            : base(endpointName, bindingFactory)
        {
        }


        #region /* IHostService Members */
        public Task<OCROutput> ScrapeAsync(OCRInput ocrInput)
        {
            try
            {
                // Only exceptions thrown while starting the call reach these handlers; a fault in
                // the returned task goes to whoever awaits it.
                return Channel.ScrapeAsync(ocrInput);
            }
            catch (FaultException)
            {
                // Service faults pass through without the fatal log.
                throw;
            }
            catch (Exception ex)
            {
                var exception = new Exception("Error scraping using host process. Service is not available.", ex);
                LogManager.GetCurrentClassLogger().Fatal(exception);
                throw;
            }
        }
        #endregion
        public void Shutdown()
        {
            try
            {
                Channel?.Shutdown();
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Error closing host process");
            }
            finally
            {
                // Release runs even when the shutdown call throws, so the channel is aborted and
                // the factory closed either way.
                Release();
            }
        }

        public bool Ping()
        {
            try
            {
                if (Channel != null)
                {
                    return Channel.Ping();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Warn(ex, "Error performing host process ping");
            }

            // Returns false when there is no channel or the ping throws.
            return false;
        }
        public void InitDependencies(string[] paths)
        {
           Channel.InitDependencies(paths);
        }
    }
}
