namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The settings of the signed-in user's account that the program shows and changes: the marketing consent.
/// </summary>
internal interface IAccountConfigurationService
{
    Task<bool> GetMarketingConsentAsync();

    Task SetMarketingConsentAsync(bool consent);

    /// <summary>Reads the consent from the account again (the program does so once it has started).</summary>
    Task UpdateMarketingConsentAsync(CancellationToken token);
}
