/*
 * Contract for the entitlement disk cache: load cached names, query or consume them one at a time,
 * and rewrite the file from resolved entitlement values.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Entitlements;
using UiPath.Studio.Contracts.Features;

namespace UiPath.Studio.Features.Desktop.Entitlements;

internal interface IDiskCache
{
    void MarkAsConsumed(string entitlement);
    bool GetValue(string entitlement);
    void Load();
    void Update(IEnumerable<EntitlementDefinition> entitlementsToCache, Func<EntitlementDefinition, PartialFeatureValue<bool>> getEntitlementValue);
}
