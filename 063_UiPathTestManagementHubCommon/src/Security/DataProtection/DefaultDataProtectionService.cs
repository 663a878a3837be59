/*
 * Wraps an IDataProtector so that a failure during encryption or decryption is logged and rethrown
 * as a CustomInvalidOperationException. That exception carries an application error code and keeps
 * the original exception as its inner exception. The legacy unprotect path uses a caller-supplied
 * flag to choose between the older ILegacyDataProtector and the current protector.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Security.DataProtection;

public class DefaultDataProtectionService(
    ILogger<DefaultDataProtectionService> logger, 
    IDataProtector protector,
    ILegacyDataProtector legacyDataProtector): IDataProtectionService
{
    private readonly ILogger<DefaultDataProtectionService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    private readonly IDataProtector _protector = protector ?? throw new ArgumentNullException(nameof(protector));
    private readonly ILegacyDataProtector _legacyDataProtector = legacyDataProtector ?? throw new ArgumentNullException(nameof(legacyDataProtector));


    public async Task<string> ProtectAsync(string plainText)
    {
        string protectedString;
        try
        {
            // Every exception type is caught, so a failed protect reaches callers only as
            // CustomInvalidOperationException with the EncryptFailed code.
            protectedString = await _protector.ProtectAsync(plainText);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception,"Data encryption failed.");
            throw new CustomInvalidOperationException(ApplicationErrorCode.EncryptFailed, ErrorCodes.DataProtection_Encyption_Failed, exception);
        }

        return protectedString;
    }

    public async Task<string> UnprotectAsync(string protectedString)
    {
        string plainText;
        try
        {
            plainText = await _protector.UnprotectAsync(protectedString);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception,"Data decryption failed.");
            throw new CustomInvalidOperationException(ApplicationErrorCode.DecryptFailed, ErrorCodes.DataProtection_Decyption_Failed, exception);
        }

        return plainText;
    }

    /// <summary>
    /// When useLegacyEncryption is true, the purpose string selects the ASP.NET Core protector, and
    /// that branch catches nothing, so its exceptions reach the caller unwrapped. Otherwise purpose
    /// is ignored and the call goes through UnprotectAsync, inheriting its logging and wrapping.
    /// </summary>
    [Obsolete("Deprecated. Should use UnprotectAsync instead in the future.")]
    public async Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption)
    {
        if (useLegacyEncryption)
            return _legacyDataProtector.UnprotectPassword(purpose, protectedString);

        return await UnprotectAsync(protectedString);
    }
}
