/*
 * Registers the desktop Studio features with the application feature service. Each feature gets a
 * boolean condition built from the license SKU, entitlements or the profile key. Most features
 * follow one pattern: a legacy Business SKU grants the feature outright, a legacy Assisted SKU
 * does so only when the caller opts in, and otherwise the named entitlement must be held.
 * RegisterCommonFeatures is the entry point; it builds each condition through the public helpers,
 * which start from the private SKU check and chain Or alternatives, then registers the debug
 * feature with its own rule.
 */
using UiPath.Studio.Contracts.Entitlements;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Features.Desktop.LocalizationResources;

namespace UiPath.Studio.Features.Desktop.Configuration
{
    public static class FeatureRegistryCommon
    {
        /// <summary>
        /// Yields SKU check OR entitlement. The not-available reason is attached only to the
        /// entitlement branch. Example: with allowForAllLegacySkus false and a LegacyAssisted SKU,
        /// the SKU check returns false, so the result depends on holding the entitlement.
        /// </summary>
        public static IBooleanFeatureOrSyntax HasFeatureWithEntitlement(IBooleanApplicationFeatureBuilder builder, EntitlementDefinition entitlement, bool skipEntitlementsCheck = false, bool allowForAllLegacySkus = false) =>
            HasCompatibleLicense(builder, skipEntitlementsCheck, allowForAllLegacySkus)
                .Or().Condition(c => c.HasEntitlement(entitlement).WithNotAvailableReason(() => strings.Feature_NotAvailable_Generic));


        /// <summary>
        /// Same as HasFeatureWithEntitlement but with three alternatives: a compatible SKU,
        /// entitlement1 or entitlement2. Holding either entitlement is enough, and their order does
        /// not change the result.
        /// </summary>
        public static IBooleanFeatureOrSyntax HasFeatureWithAnyEntitlement(IBooleanApplicationFeatureBuilder builder, EntitlementDefinition entitlement1, EntitlementDefinition entitlement2, bool skipEntitlementsCheck = false, bool allowForAllLegacySkus = false)
              => HasCompatibleLicense(builder, skipEntitlementsCheck, allowForAllLegacySkus)
                .Or().Condition(c => c.HasEntitlement(entitlement1).WithNotAvailableReason(() => strings.Feature_NotAvailable_Generic))
                .Or().Condition(c => c.HasEntitlement(entitlement2).WithNotAvailableReason(() => strings.Feature_NotAvailable_Generic));

        /// <summary>
        /// Builds the shared first alternative as a predicate over the license SKU.
        /// skipEntitlementsCheck is passed to HasLicenseSku unchanged, and this method does not
        /// read it.
        /// </summary>
        private static IBooleanFeatureOrSyntax HasCompatibleLicense(IBooleanApplicationFeatureBuilder builder, bool skipEntitlementsCheck = false, bool allowForAllLegacySkus = false) =>
            builder.Condition(c =>
                c.HasLicenseSku(sku =>
                {
                    switch (sku)
                    {
                        // LegacyBusiness passes no matter what the flags are.
                        case LicenseSku.LegacyBusiness:
                            return true;
                        // LegacyAssisted passes only when the caller opts in; otherwise break
                        // falls through to return false.
                        case LicenseSku.LegacyAssisted:
                            {
                                if (allowForAllLegacySkus)
                                    return true;
                                else
                                    break;
                            }
                        // Every other SKU fails here, which leaves the entitlement alternatives to
                        // decide.
                        default:
                            break;
                    }
                    return false;
                }, skipEntitlementsCheck));

        public static void RegisterCommonFeatures(IApplicationFeaturesService featureRegistry)
        {
            // Features that pass allowForAllLegacySkus: true are also available on LegacyAssisted
            // without the entitlement. The ones that omit it need the entitlement there.
            featureRegistry.Register(FeatureIds.LongRunningWorkflow, b => HasFeatureWithEntitlement(b, KnownEntitlements.LongRunningWorkflow, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.FlowChart, b => HasFeatureWithEntitlement(b, KnownEntitlements.FlowChartFileSupport));
            featureRegistry.Register(FeatureIds.StateMachine, b => HasFeatureWithEntitlement(b, KnownEntitlements.StateMachineFileSupport));
            featureRegistry.Register(FeatureIds.Analyzer, b => HasFeatureWithEntitlement(b, KnownEntitlements.WorkflowAnalyzer, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.CreateOrOpenLibraryProject, b => HasFeatureWithEntitlement(b, KnownEntitlements.ProjectCanCreateLibrary));
            featureRegistry.Register(FeatureIds.CreateOrOpenTestProject, b => HasFeatureWithEntitlement(b, KnownEntitlements.ProjectCanCreateTestAutomation));
            featureRegistry.Register(FeatureIds.Profiling, b => HasFeatureWithEntitlement(b, KnownEntitlements.Profiling));
            featureRegistry.Register(FeatureIds.Forms, b => HasFeatureWithEntitlement(b, KnownEntitlements.Forms));
            featureRegistry.Register(FeatureIds.LiveStream, b => HasFeatureWithEntitlement(b, KnownEntitlements.LiveStream));
            featureRegistry.Register(FeatureIds.ExportToExcel, b => HasFeatureWithEntitlement(b, KnownEntitlements.ExportToExcel, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.BreakpointsConditional, b => HasFeatureWithEntitlement(b, KnownEntitlements.BreakpointsConditional));
            featureRegistry.Register(FeatureIds.EditDuringDebugging, b => HasFeatureWithEntitlement(b, KnownEntitlements.EditDuringDebugging));
            featureRegistry.Register(FeatureIds.ImmediatePanel, b => HasFeatureWithEntitlement(b, KnownEntitlements.ImmediatePanel));
            featureRegistry.Register(FeatureIds.Bookmarks, b => HasFeatureWithEntitlement(b, KnownEntitlements.Bookmarks));
            featureRegistry.Register(FeatureIds.WorkflowTestCase, b => HasFeatureWithEntitlement(b, KnownEntitlements.FileTypeCreateTestCases));
            featureRegistry.Register(FeatureIds.RemoveUnused, b => HasFeatureWithEntitlement(b, KnownEntitlements.RemoveUnused));
            // Test Manager and Test Explorer share one rule: a compatible SKU, or either the test
            // case file type entitlement or the coded test case entitlement.
            featureRegistry.Register(FeatureIds.TestManager, b => HasFeatureWithAnyEntitlement(b, KnownEntitlements.FileTypeCreateTestCases, KnownEntitlements.CodedTestCaseFileSupport));
            featureRegistry.Register(FeatureIds.TestExplorer, b => HasFeatureWithAnyEntitlement(b, KnownEntitlements.FileTypeCreateTestCases, KnownEntitlements.CodedTestCaseFileSupport));
            featureRegistry.Register(FeatureIds.PublishToSharedFolder, b => HasFeatureWithEntitlement(b, KnownEntitlements.PublishToSharedFolder, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.PublishToTenantFeed, b => HasFeatureWithEntitlement(b, KnownEntitlements.PublishToTenantFeed, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.PackageManager, b => HasFeatureWithEntitlement(b, KnownEntitlements.PackageManager, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.SharedOrchestratorResources, b => HasFeatureWithEntitlement(b, KnownEntitlements.SharedResources, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.UseObjectRepository, b => HasFeatureWithEntitlement(b, KnownEntitlements.UseObjectRepository, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.CanCustomizeGlobalHandler, b => HasFeatureWithEntitlement(b, KnownEntitlements.FullyCustomizeGlobalHandler, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.ManageObjectRepository, b => HasFeatureWithEntitlement(b, KnownEntitlements.ObjectRepositoryManage, allowForAllLegacySkus: true));
            featureRegistry.Register(FeatureIds.CanAddStandardFiles, b => HasFeatureWithEntitlement(b, KnownEntitlements.MultiFile));
            // This line and the next gate two different features on the same
            // PublishObjectRepository entitlement, so granting or revoking that entitlement
            // toggles both.
            featureRegistry.Register(FeatureIds.PublishObjectRepository, b => HasFeatureWithEntitlement(b, KnownEntitlements.PublishObjectRepository));
            featureRegistry.Register(FeatureIds.ExtractObjectRepositoryAsLibrary, b => HasFeatureWithEntitlement(b, KnownEntitlements.PublishObjectRepository));
            featureRegistry.Register(FeatureIds.Governance, b => HasFeatureWithEntitlement(b, KnownEntitlements.Governance, allowForAllLegacySkus: true));

            // Skips the SKU shortcut, so a legacy SKU alone does not enable it. It is true only
            // when CanCreateProdAutomation is absent and ProjectCanCreateTestAutomation is
            // present. No not-available reason is attached here.
            featureRegistry.Register(FeatureIds.AppTestDeveloper, b => b
                                                                         .Not().HasEntitlement(KnownEntitlements.CanCreateProdAutomation)
                                                                         .And().HasEntitlement(KnownEntitlements.ProjectCanCreateTestAutomation));

            // Debug is registered separately because its rule differs from the shared helper.
            RegisterDebugFeature(featureRegistry);
        }

        private static void RegisterDebugFeature(IApplicationFeaturesService featureRegistry)
        {
            // Unlike HasCompatibleLicense, this accepts both legacy SKUs with no opt-in flag and
            // passes false literally as the second HasLicenseSku argument. A third alternative
            // checks the profile key with string ==, an exact case-sensitive match, so "business"
            // would not pass.
            featureRegistry.Register(FeatureIds.Debug,
                b => b.Condition(c => c.HasLicenseSku(sku =>
                         {
                             // LegacyBusiness and LegacyAssisted share one return true through
                             // case fall-through. Any other SKU reaches return false and must rely
                             // on the entitlement or the profile key.
                             switch (sku)
                             {
                                 case LicenseSku.LegacyBusiness:
                                 case LicenseSku.LegacyAssisted:
                                     return true;
                                 default:
                                     break;
                             }

                             return false;
                         }, false))
                        .Or().Condition(c => c.HasEntitlement(KnownEntitlements.Debug).WithNotAvailableReason(() => strings.Feature_NotAvailable_Generic))
                        .Or().Condition(c => c.HasProfileKey(t => t == "Business"))
            );
        }

    }
}
