using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// The signed-in user's marketing consent, kept by the semantic server (its account endpoint) and remembered once
/// read or set. A consent that can't be read counts as not given; a failed change is reported and not remembered.
/// </summary>
internal class AccountConfigurationService : IAccountConfigurationService
{
    private const string MarketingConsentEndpoint = "account/marketingConsent";

    private readonly IHttpClient _httpClient;
    private readonly ITelemetryService _telemetryService;
    private bool? _marketingConsent;

    public AccountConfigurationService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
    {
        _httpClient = clientBuilder.Create(nameof(AccountConfigurationService));
        _telemetryService = telemetryService;
    }

    public async Task<bool> GetMarketingConsentAsync()
    {
        if (_marketingConsent == null)
        {
            await UpdateMarketingConsentAsync(CancellationToken.None);
        }

        return _marketingConsent ?? false;
    }

    public async Task SetMarketingConsentAsync(bool consent)
    {
        try
        {
            using var response = await _httpClient.PostAsJsonAsync(new { Consent = consent }, MarketingConsentEndpoint, CancellationToken.None);
            _marketingConsent = consent;
        }
        catch (Exception e)
        {
            _telemetryService.SendException(e);
        }
    }

    public async Task UpdateMarketingConsentAsync(CancellationToken token)
    {
        try
        {
            _marketingConsent = await _httpClient.GetAsync<bool>(MarketingConsentEndpoint, token);
        }
        catch (Exception e)
        {
            _telemetryService.SendException(e);
        }
    }
}
