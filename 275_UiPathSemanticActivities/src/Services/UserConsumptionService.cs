/*
 * Reads and records the user's consumption through a named HTTP client. Any request failure is
 * reported to telemetry as an exception instead of being thrown to the caller.
 */
namespace UiPath.Semantic.Activities.Services
{
    using UiPath.Semantic.Activities.Extensions;
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Services.Contracts;

    internal class UserConsumptionService : IUserConsumptionService
    {
        private readonly IHttpClient _httpClient;
        private readonly ITelemetryService _telemetryService;

        public UserConsumptionService(IHttpClientBuilder clientBuilder, ITelemetryService telemetryService)
        {
            _httpClient = clientBuilder.Create(nameof(UserConsumptionService));
            _telemetryService = telemetryService;
        }

        public Task<UserConsumptionStatistics> GetStatsAsync(CancellationToken token)
        {
            // Both statistics calls share GetAsync and differ only in endpoint path and result
            // type.
            return GetAsync<UserConsumptionStatistics>("consumption", token);
        }

        public Task<UserConsumptionDisplayStatistics> GetDisplayStatsAsync(CancellationToken token)
        {
            return GetAsync<UserConsumptionDisplayStatistics>("consumption/display", token);
        }

        public async Task<T> GetAsync<T>(string endpoint, CancellationToken token)
        {
            try
            {
                return await _httpClient.GetAsync<T>(endpoint, token);
            }
            catch (Exception e)
            {
                // On failure the exception is sent to telemetry and the default of T is returned,
                // which is null for class types, so callers must handle a missing result.
                _telemetryService.SendException(e);
            }

            return default;
        }

        public async Task<bool> ConsumeAsync(CancellationToken token)
        {
            try
            {
                await _httpClient.PostAsync("consumption", token);
                // True only when the POST completed without throwing; any failure returns false
                // after reporting.
                return true;
            }
            catch (Exception e)
            {
                _telemetryService.SendException(e);
                return false;
            }
        }
    }

}
