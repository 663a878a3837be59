/*
 * Loads resource metadata from the Automation Solutions service through the client proxy and
 * patches it. When the remote call or the patch fails, it falls back to an injected inner
 * ISolutionsMetadataReader. Only the remote result is patched; the fallback result is returned as
 * the inner reader gives it.
 */
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Services.Metadata;

public class SolutionsMetadataReader : ISolutionsMetadataReader
{
    private readonly IAutomationSolutionsClientProxy _clientProxy;
    private readonly ISolutionsMetadataReader _metadataReader;
    private readonly IMetadataPatcher _metadataPatcher;
    private readonly ILogger<SolutionsMetadataReader> _logger;

    public SolutionsMetadataReader(IAutomationSolutionsClientProxy clientProxy, ISolutionsMetadataReader metadataReader, IMetadataPatcher metadataPatcher, ILogger<SolutionsMetadataReader> logger)
    {
        _clientProxy = clientProxy;
        _metadataReader = metadataReader;
        _metadataPatcher = metadataPatcher;
        _logger = logger;
    }

    public async Task<List<ResourceMetadata>> GetAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var metadata = await _clientProxy.MetadataGetAsync(cancellationToken);
            return _metadataPatcher.Patch(metadata);
        }
        catch (DisconnectedException)
        {
            // A disconnect goes straight to the fallback without logging, while any other
            // exception is logged as a warning first. Exceptions thrown by the fallback reach the
            // caller.
            return await _metadataReader.GetAsync(cancellationToken);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Failed to load metadata from {readerName} reader.", nameof(SolutionsMetadataReader));
            return await _metadataReader.GetAsync(cancellationToken);
        }
    }
}
