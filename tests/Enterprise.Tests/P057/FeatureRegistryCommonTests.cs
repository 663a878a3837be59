using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Entitlements;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Features.Desktop.Configuration;
using Xunit;

namespace Enterprise.Tests.P057
{
    public class FeatureRegistryCommonTests
    {
        /// <summary>
        /// A user's licence as the registered rules see it.
        /// </summary>
        private sealed record Licence(LicenseSku Sku, string ProfileKey, params EntitlementDefinition[] Entitlements);

        /// <summary>
        /// Plays the host's feature registry: keeps each rule and evaluates it for a licence (And
        /// binds before Or), remembering the reasons of the conditions that failed.
        /// </summary>
        private sealed class Registry : IApplicationFeaturesService
        {
            public Dictionary<FeatureId, Rule> Rules { get; } = new();

            public void Register(FeatureId featureId, Func<IBooleanApplicationFeatureBuilder, IBooleanFeatureOrSyntax> rule)
            {
                var built = new Rule();
                rule(built);
                Rules.Add(featureId, built);
            }

            public bool IsAvailable(FeatureId featureId, Licence licence, List<string> reasons = null) =>
                Rules[featureId].Evaluate(licence, reasons ?? new List<string>());
        }

        private sealed class Rule : IBooleanApplicationFeatureBuilder, IBooleanFeatureOrSyntax
        {
            private readonly List<List<Func<Licence, List<string>, bool>>> _orGroups = new() { new() };
            private bool _negateNext;

            public IBooleanFeatureOrSyntax Condition(Func<IFeatureConditionBuilder, IFeatureCondition> condition)
            {
                var built = (Check)condition(new CheckBuilder());
                return Add((licence, reasons) =>
                {
                    var passed = built.Test(licence);
                    if (!passed && built.Reason != null)
                    {
                        reasons.Add(built.Reason());
                    }

                    return passed;
                });
            }

            public IBooleanFeatureOrSyntax HasEntitlement(EntitlementDefinition entitlement) =>
                Add((licence, _) => licence.Entitlements.Contains(entitlement));

            public IBooleanFeatureConditionSyntax Not()
            {
                _negateNext = true;
                return this;
            }

            public IBooleanFeatureConditionSyntax Or()
            {
                _orGroups.Add(new());
                return this;
            }

            public IBooleanFeatureConditionSyntax And() => this;

            public bool Evaluate(Licence licence, List<string> reasons) =>
                _orGroups.Any(group => group.All(term => term(licence, reasons)));

            private IBooleanFeatureOrSyntax Add(Func<Licence, List<string>, bool> term)
            {
                var negate = _negateNext;
                _negateNext = false;
                _orGroups[^1].Add(negate ? (licence, reasons) => !term(licence, reasons) : term);
                return this;
            }
        }

        private sealed class Check : IFeatureCondition
        {
            public Func<Licence, bool> Test { get; init; }
            public Func<string> Reason { get; private set; }

            public IFeatureCondition WithNotAvailableReason(Func<string> reason)
            {
                Reason = reason;
                return this;
            }
        }

        private sealed class CheckBuilder : IFeatureConditionBuilder
        {
            public IFeatureCondition HasEntitlement(EntitlementDefinition entitlement) => new Check { Test = l => l.Entitlements.Contains(entitlement) };
            public IFeatureCondition HasLicenseSku(Func<LicenseSku, bool> predicate, bool skipEntitlementsCheck) => new Check { Test = l => predicate(l.Sku) };
            public IFeatureCondition HasProfileKey(Func<string, bool> predicate) => new Check { Test = l => predicate(l.ProfileKey) };
        }

        private static Registry Registered()
        {
            var registry = new Registry();
            FeatureRegistryCommon.RegisterCommonFeatures(registry);
            return registry;
        }

        [Fact]
        public void Common_features_are_registered_with_their_licence_rules()
        {
            var registry = Registered();

            Assert.Equal(31, registry.Rules.Count);
            Assert.True(registry.IsAvailable(FeatureIds.FlowChart, new Licence(LicenseSku.LegacyBusiness, null)));
            Assert.True(registry.IsAvailable(FeatureIds.FlowChart, new Licence(LicenseSku.None, null, KnownEntitlements.FlowChartFileSupport)));
            var reasons = new List<string>();
            Assert.False(registry.IsAvailable(FeatureIds.FlowChart, new Licence(LicenseSku.None, null, KnownEntitlements.StateMachineFileSupport), reasons));
            Assert.Equal(UiPath.Studio.Features.Desktop.LocalizationResources.strings.Feature_NotAvailable_Generic, Assert.Single(reasons));
        }

        [Fact]
        public void Assisted_legacy_licences_open_only_the_features_that_allow_every_legacy_sku()
        {
            var registry = Registered();
            var assisted = new Licence(LicenseSku.LegacyAssisted, null);

            Assert.True(registry.IsAvailable(FeatureIds.LongRunningWorkflow, assisted));
            Assert.True(registry.IsAvailable(FeatureIds.Governance, assisted));
            Assert.False(registry.IsAvailable(FeatureIds.FlowChart, assisted));
            Assert.False(registry.IsAvailable(FeatureIds.Profiling, assisted));
        }

        [Fact]
        public void Test_features_take_either_test_case_entitlement()
        {
            var registry = Registered();

            Assert.True(registry.IsAvailable(FeatureIds.TestManager, new Licence(LicenseSku.None, null, KnownEntitlements.CodedTestCaseFileSupport)));
            Assert.True(registry.IsAvailable(FeatureIds.TestExplorer, new Licence(LicenseSku.None, null, KnownEntitlements.FileTypeCreateTestCases)));
            Assert.False(registry.IsAvailable(FeatureIds.TestExplorer, new Licence(LicenseSku.None, null, KnownEntitlements.Debug)));
        }

        [Fact]
        public void App_test_developers_can_build_tests_but_not_production_automation()
        {
            var registry = Registered();

            Assert.True(registry.IsAvailable(FeatureIds.AppTestDeveloper, new Licence(LicenseSku.None, null, KnownEntitlements.ProjectCanCreateTestAutomation)));
            Assert.False(registry.IsAvailable(FeatureIds.AppTestDeveloper, new Licence(LicenseSku.None, null, KnownEntitlements.ProjectCanCreateTestAutomation, KnownEntitlements.CanCreateProdAutomation)));
            Assert.False(registry.IsAvailable(FeatureIds.AppTestDeveloper, new Licence(LicenseSku.LegacyBusiness, null)));
        }

        [Fact]
        public void Debug_opens_to_both_legacy_skus_its_entitlement_or_the_business_profile()
        {
            var registry = Registered();

            Assert.True(registry.IsAvailable(FeatureIds.Debug, new Licence(LicenseSku.LegacyAssisted, null)));
            Assert.True(registry.IsAvailable(FeatureIds.Debug, new Licence(LicenseSku.None, null, KnownEntitlements.Debug)));
            Assert.True(registry.IsAvailable(FeatureIds.Debug, new Licence(LicenseSku.None, "Business")));
            Assert.False(registry.IsAvailable(FeatureIds.Debug, new Licence(LicenseSku.None, "Community")));
        }
    }
}
