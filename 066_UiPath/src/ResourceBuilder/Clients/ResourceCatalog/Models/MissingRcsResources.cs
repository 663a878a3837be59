/*
 * Keys not found in the catalog, plus an optional validation error when the lookup failed.
 */
using UiPath.ResourceBuilder.Handlers.Overwrites;

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog.Models;

public record MissingRcsResources(
    HashSet<string> MissingResourceKeys,
    OverwriteValidationError? Error = null);
