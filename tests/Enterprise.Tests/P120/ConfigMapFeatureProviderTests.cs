using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using UiPath.Platform.FeatureFlags;
using UiPath.Platform.FeatureFlags.ConfigMap;
using Xunit;

namespace Enterprise.Tests.P120
{
    public class ConfigMapFeatureProviderTests : IDisposable
    {
        internal const string Flags = @"[
  { ""key"": ""NewUi"", ""kind"": ""bool"", ""on"": true,
    ""defaults"": { ""onVariation"": ""off"", ""offVariation"": ""off"" },
    ""variations"": [ { ""name"": ""on"", ""value"": true }, { ""name"": ""off"", ""value"": false } ],
    ""rules"": [ { ""variation"": ""on"", ""clauses"": [ { ""attribute"": ""organizationId"", ""op"": ""in"", ""values"": [ ""Org-1"", ""org-2"" ] } ] } ] },
  { ""key"": ""Disabled"", ""kind"": ""BOOL"", ""on"": false,
    ""defaults"": { ""onVariation"": ""on"", ""offVariation"": ""off"" },
    ""variations"": [ { ""name"": ""on"", ""value"": true }, { ""name"": ""off"", ""value"": false } ] },
  { ""key"": ""MaxItems"", ""kind"": ""int"", ""on"": true,
    ""defaults"": { ""onVariation"": ""small"" },
    ""variations"": [ { ""name"": ""small"", ""value"": 10 }, { ""name"": ""big"", ""value"": 100 } ],
    ""rules"": [ { ""variation"": ""big"", ""clauses"": [
      { ""attribute"": ""seats"", ""op"": ""greaterThan"", ""values"": [ ""500"", ""50"" ] },
      { ""attribute"": ""region"", ""op"": ""startsWith"", ""values"": [ ""eu"" ], ""negate"": true } ] } ] },
  { ""key"": ""Theme"", ""kind"": ""json"", ""on"": true,
    ""defaults"": { ""onVariation"": ""dark"" },
    ""variations"": [ { ""name"": ""dark"", ""value"": { ""bg"": ""black"" } } ] },
  { ""key"": ""Channel"", ""kind"": ""string"", ""on"": true,
    ""variations"": [ { ""name"": ""a"", ""value"": ""alpha"", ""weight"": 0 }, { ""name"": ""b"", ""value"": ""beta"", ""weight"": 5 } ] }
]";

        private readonly string _dir = Directory.CreateTempSubdirectory("p120").FullName;

        public void Dispose() => Directory.Delete(_dir, true);

        internal static ConfigMapFeatureProvider Provider(string path)
            => new ConfigMapFeatureProvider(Options.Create(new ConfigMapProviderOptions { Path = path }), NullLogger<ConfigMapFeatureProvider>.Instance);

        private ConfigMapFeatureProvider ProviderOverFolder()
        {
            File.WriteAllText(Path.Combine(_dir, "a-flags.json"), Flags);
            File.WriteAllText(Path.Combine(_dir, "b-v2.json"), @"{ ""key"": ""Later"", ""kind"": ""bool"", ""version"": ""v2"", ""on"": true }");
            File.WriteAllText(Path.Combine(_dir, "c-broken.json"), @"{ ""kind"": ""bool"" ");
            File.WriteAllText(Path.Combine(_dir, "d-nokey.json"), @"{ ""kind"": ""bool"", ""on"": true }");
            File.WriteAllText(Path.Combine(_dir, "e-kind.json"), @"{ ""key"": ""Odd"", ""kind"": ""float"" }");
            return Provider(_dir);
        }

        private static RequestSegmentationOptions Request(string org = "", params (string Key, UiPathFFValue Value)[] custom)
            => new RequestSegmentationOptions
            {
                OrganizationId = org,
                UserId = "user-1",
                CustomOptions = custom.Select(c => new KeyValuePair<string, UiPathFFValue>(c.Key, c.Value)).ToList()
            };

        [Fact]
        public void Flags_are_read_from_the_config_map_folder_and_unreadable_files_are_skipped()
        {
            var provider = ProviderOverFolder();

            Assert.True(provider.HasFeatureFlag("newui"));
            Assert.False(provider.HasFeatureFlag("Later"));
            Assert.False(provider.HasFeatureFlag("Odd"));
            Assert.False(provider.HasFeatureFlag("Missing"));
            Assert.True(provider.GetBool("Missing", Request(), true));
        }

        [Fact]
        public void A_bool_flag_gives_the_rule_variation_to_matching_requests_and_the_default_variation_to_others()
        {
            var provider = ProviderOverFolder();

            Assert.True(provider.GetBool("NewUi", Request("org-1"), false));
            Assert.False(provider.GetBool("NewUi", Request("org-3"), true));
            // Off flags give their off variation whatever the rules say.
            Assert.False(provider.GetBool("Disabled", Request("org-1"), true));
        }

        [Fact]
        public void All_clauses_of_a_rule_must_match_and_negate_turns_a_clause_round()
        {
            var provider = ProviderOverFolder();

            Assert.Equal(100, provider.GetInt("MaxItems", Request("o", ("seats", UiPathFFValue.Of(60)), ("region", UiPathFFValue.Of("us-east"))), 0));
            Assert.Equal(10, provider.GetInt("MaxItems", Request("o", ("seats", UiPathFFValue.Of(60)), ("region", UiPathFFValue.Of("EU-west"))), 0));
            Assert.Equal(10, provider.GetInt("MaxItems", Request("o", ("seats", UiPathFFValue.Of(40)), ("region", UiPathFFValue.Of("us-east"))), 0));
            // A clause on an attribute the request lacks does not match, negated or not.
            Assert.Equal(10, provider.GetInt("MaxItems", Request("o", ("seats", UiPathFFValue.Of(60))), 0));
        }

        [Fact]
        public void Json_string_and_weighted_flags_and_a_kind_mismatch()
        {
            var provider = ProviderOverFolder();

            Assert.Equal(@"{""bg"":""black""}", provider.GetJson("Theme", Request(), "{}"));
            // No on variation: the weights pick, and a weight of zero is never picked.
            Assert.Equal("beta", provider.GetString("Channel", Request(), "none"));
            // Asked as another kind than the flag's, the default comes back.
            Assert.Equal(7, provider.GetInt("NewUi", Request("org-1"), 7));
        }

        [Fact]
        public void The_snapshot_holds_every_flags_value_for_the_request_as_text()
        {
            var snapshot = Provider(WriteFile()).GetFeatureFlagsSnapshot(Request("Org-2")).ToDictionary(p => p.Key, p => p.Value);

            Assert.Equal("True", snapshot["NewUi"]);
            Assert.Equal("False", snapshot["Disabled"]);
            Assert.Equal("10", snapshot["MaxItems"]);
            Assert.Equal(@"{""bg"":""black""}", snapshot["Theme"]);
            Assert.Equal("beta", snapshot["Channel"]);
        }

        private string WriteFile()
        {
            var file = Path.Combine(_dir, "flags.json");
            File.WriteAllText(file, Flags);
            return file;
        }
    }

    public class OperatorTests
    {
        [Theory]
        [InlineData("GREATERTHAN", "5", new[] { "10", "3" }, true)]
        [InlineData("lessThanOrEqual", "5", new[] { "x", "5" }, true)]
        [InlineData("equal", "abc", new[] { "abc" }, false)]
        [InlineData("between", "5", new[] { "1", "10" }, true)]
        [InlineData("between", "10", new[] { "1", "10" }, false)]
        [InlineData("between", "5", new[] { "10", "1" }, false)]
        [InlineData("in", "ABC", new[] { "x", "abc" }, true)]
        [InlineData("startsWith", "ABC-1", new[] { "abc" }, true)]
        [InlineData("endsWith", "abc-1", new[] { "C-1" }, true)]
        [InlineData("semVerGreaterThan", "1.10.0", new[] { "1.9.0" }, true)]
        [InlineData("semVerLessThan", "2.0.0-beta.1", new[] { "2.0.0" }, true)]
        [InlineData("semVerEqual", "1.0.0+build.5", new[] { "1.0.0" }, true)]
        [InlineData("semVerEqual", "1.0", new[] { "1.0.0" }, false)]
        public void Operators_compare_the_request_value_with_any_clause_value(string op, string value, string[] values, bool expected)
        {
            Assert.Equal(expected, Operator.GetOpByName(op)!.EvalMethod(UiPathFFValue.Of(value), values));
        }

        [Fact]
        public void Int_request_values_are_compared_as_numbers_and_in_needs_a_list()
        {
            Assert.True(Operator.GetOpByName("greaterThanOrEqual")!.EvalMethod(UiPathFFValue.Of(42), "42"));
            Assert.False(Operator.GetOpByName("in")!.EvalMethod(UiPathFFValue.Of("a"), "a"));
            Assert.Null(Operator.GetOpByName("contains"));
        }
    }
}
