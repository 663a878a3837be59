/*
 * Resolves an API key for an OCR engine at design time. It first reads the "ApiKey" entry from the
 * project settings, and only when that is null or empty does it ask a document-understanding app
 * client that is built on a designer-contract access provider. Each lookup traps its own
 * exception, traces the message and returns null, so callers get null when neither source has a
 * key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Activities.Api.Base;
using UiPath.DU.Shared.DuAppClient;
using UiPath.OCR.Contracts;
using UiPath.OCR.Shared.DuApp;
using UiPath.Shared.Contracts;

namespace UiPath.OCR.Activities.Design.Utils;

internal class ApiKeyUtils
{
    public static async Task<string> GetApiKeyAsync(OCRBase engine)
    {
        var result = GetApiKeyFromProjectSettings(engine);
        if (result.IsNullOrEmpty())
        {
            result = await GetApiKeyFromDuAppAsync();
        }

        return result;
    }

    public static async Task<string> GetApiKeyFromDuAppAsync()
    {
        try
        {
            var accessProvider = GetAccessProvider();
            var duAppClient = new DuAppClientFactory();
            // Result blocks until the client is created before GetApiKey is awaited; the access
            // provider may be null when the contract is unavailable.
            return await duAppClient.GetClient(accessProvider, null).Result.GetApiKey();
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.Message);
            return null;
        }
    }

    public static string GetApiKeyFromProjectSettings(OCRBase engine)
    {
        try
        {
            var settings = PropertySettings.GetProjectSettingsAtDesignTime(engine);
            // Throws if the settings are not a Dictionary or have no "ApiKey" entry, and the catch
            // below turns that into null.
            return ((Dictionary<string, object>)settings)["ApiKey"] as string;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.Message);
            return null;
        }
    }

    private static IAccessProvider GetAccessProvider() =>
        DesignerContractAccessProvider.CreateAccessProvider(PropertySettings.ContractRetriever);
}
