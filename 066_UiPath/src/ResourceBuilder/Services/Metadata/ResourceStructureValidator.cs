/*
 * Checks a first-party resources payload and rejects it with BadRequestException. Every resource's
 * ApiVersion must match a pattern, every spec must carry a non-empty name, and every file name
 * must pass FileNamesHelper. The checks run in that order, and the first failing one throws with
 * all of its offending values joined by commas, so the later checks are not reached.
 */
using UiPath.ResourceBuilder.Clients.FirstPartyService;
using System.Text.RegularExpressions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Localization;
using UiPath.Solutions.Core.Abstractions.Models;
using UiPath.Solutions.Core.Extensions;
using SolutionFile = UiPath.Solutions.Core.Abstractions.Models.SolutionFile;

namespace UiPath.ResourceBuilder.Services.Metadata;

public static class ResourceStructureValidator
{
    /// <summary>
    /// The regex is unanchored: it matches any character, a slash and any character anywhere in the
    /// string. "apps/v1" matches through "s/v", while "v1" has no slash and fails.
    /// </summary>
    public const string VALIDATIONPATTERN = "./.";

    public static void ValidateFirstPartyResources(this FpsSolutionResources fpsResources)
    {
        ValidateApiVersion(fpsResources.Resources.Select(r => r.ApiVersion));
        ValidateMissingName(fpsResources.Resources);
        ValidateFileName(fpsResources.Files);
    }

    private static void ValidateMissingName(this IList<FpsSolutionResourceOfDictionaryOfStringAndObject> resources)
    {
        var invalidResources = resources
            .Where(r => !HasName(r.Spec))
            .Select(r => r.Key)
            .ToArray();

        if (invalidResources.Length > 0)
        {
            // Code 2002 is shared with the file-name check, so the code alone does not tell these
            // two failures apart. Here the message lists resource keys.
            throw new BadRequestException(
                "2002",
                LocalizableMessage.Create(nameof(Resource.Resources_InvalidApiVersion), string.Join(", ", invalidResources)).ToString());
        }
    }

    private static void ValidateApiVersion(this IEnumerable<string> versions)
    {
        // The limit applies to each IsMatch call. A timeout on any version turns the whole check
        // into error 2001 with the timeout text instead of a list of versions.
        var matchTimeout = TimeSpan.FromSeconds(1); // set to 1 second to avoid hanging
        try
        {
            var invalidApiVersions = versions
                .Where(u => !Regex.IsMatch(u, VALIDATIONPATTERN, RegexOptions.None, matchTimeout))
                .ToArray();

            if (invalidApiVersions.Length > 0)
            {
                throw new BadRequestException(
                    "2001",
                    LocalizableMessage.Create(nameof(Resource.Resources_InvalidApiVersion), string.Join(", ", invalidApiVersions))
                        .ToString());
            }
        }
        catch (RegexMatchTimeoutException)
        {
            throw new BadRequestException(
                "2001",
                Resource.ApiValidationTimeout);
        }
    }
    
    private static void ValidateFileName(this IList<SolutionFile> files)
    {
        if (files is null || files.Count == 0)
            return;
        
        var invalidFiles = files
            .Select(f => f.Name)
            .Where(f => !FileNamesHelper.IsValidFileName(f))
            .ToArray();

        if (invalidFiles.Length > 0)
        {
            throw new BadRequestException(
                "2002",
                LocalizableMessage.Create(nameof(Resource.Resources_InvalidApiVersion), string.Join(", ", invalidFiles)).ToString());
        }
    }

    internal static bool HasName(IDictionary<string, object?> spec)
    {
        // The spec is copied into a case-insensitive dictionary so "Name" or "NAME" also count. A
        // spec holding two keys that differ only by case makes ToDictionary throw. A value whose
        // ToString is null or empty counts as missing.
        return spec.ToDictionary(x => x.Key, x => x.Value, StringComparer.OrdinalIgnoreCase).TryGetValue("name", out var name) && !string.IsNullOrEmpty(name?.ToString());
    }    
}
