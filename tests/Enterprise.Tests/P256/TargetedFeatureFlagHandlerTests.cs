using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.Platform.AuditService.FeatureFlag;
using UiPath.Platform.FeatureFlags;
using UiPath.Platform.Logging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P256
{
    public class TargetedFeatureFlagHandlerTests
    {
        /// <summary>Answers from a fixed set of flags and keeps the last request.</summary>
        private sealed class FlagSource : IFeatureProvider
        {
            public Dictionary<string, bool> Flags { get; } = new Dictionary<string, bool>();
            public (string Key, RequestSegmentationOptions Options, bool Default) Last { get; private set; }

            public bool GetBool(string key, RequestSegmentationOptions requestOptions, bool defaultValue)
            {
                Last = (key, requestOptions, defaultValue);
                return Flags.TryGetValue(key, out var value) ? value : defaultValue;
            }

            public IEnumerable<KeyValuePair<string, string>> GetFeatureFlagsSnapshot(RequestSegmentationOptions requestOptions) => throw new NotSupportedException();
            public string GetString(string key, RequestSegmentationOptions requestOptions, string defaultValue) => throw new NotSupportedException();
        }

        private static readonly Guid Org = Guid.Parse("11111111-2222-3333-4444-555555555555");

        private static TargetedFeatureFlagHandler Handler(FlagSource flags, params (string, string)[] settings)
        {
            var configuration = new ConfigurationBuilder()
                .AddInMemoryCollection(settings.Select(s => new KeyValuePair<string, string>(s.Item1, s.Item2)))
                .Build();
            return new TargetedFeatureFlagHandler(flags, new UiPathLogger<TargetedFeatureFlagHandler>(NullLoggerFactory.Instance), configuration);
        }

        [Fact]
        public void A_flag_is_asked_for_the_organization_with_the_configured_default()
        {
            var flags = new FlagSource();
            var handler = Handler(flags, ("IsOpaAuthzEnabledInAudit", "true"));

            Assert.True(handler.IsOpaAuthzEnabledInAudit(Org));
            Assert.Equal("IsOpaAuthzEnabledInAudit", flags.Last.Key);
            Assert.True(flags.Last.Default);
            Assert.Equal(Org.ToString(), flags.Last.Options.UserId);
            Assert.Equal(Org.ToString(), flags.Last.Options.CustomOptions.Single(o => o.Key == "OrganizationId").Value.StringValue);
        }

        [Fact]
        public void The_provider_answer_wins_over_the_default()
        {
            var flags = new FlagSource();
            flags.Flags["AuditIngestionValidator.ValidateDetailsJson"] = false;

            Assert.False(Handler(flags, ("AuditIngestionValidator.ValidateDetailsJson", "true")).ShouldValidateDetailsAsJson(Org));
            Assert.False(Handler(new FlagSource()).ShouldValidateDetailsAsJson(Org));
        }

        [Fact]
        public void Routing_and_readonly_connection_target_the_configured_scale_unit()
        {
            var flags = new FlagSource();
            var handler = Handler(flags, ("ScaleUnitId", "su-1"));

            handler.IsApimRoutingEnabledInAudit(Org);
            Assert.Equal("su-1", flags.Last.Options.CustomOptions.Single(o => o.Key == "TargetScaleUnitId").Value.StringValue);

            handler.EnableAuditReadonlyConnection(Org);
            Assert.Equal("EnableAuditReadonlyConnection", flags.Last.Key);
            Assert.Equal("su-1", flags.Last.Options.CustomOptions.Single(o => o.Key == "TargetScaleUnitId").Value.StringValue);
        }

        [Fact]
        public void Local_decision_point_uses_its_own_flag()
        {
            var flags = new FlagSource();
            flags.Flags["IsLocalPdpEnabledInAudit"] = true;

            Assert.True(Handler(flags).isOpaLocalPdpEnabledInAudit(Org));
            Assert.Equal("IsLocalPdpEnabledInAudit", flags.Last.Key);
        }
    }
}
