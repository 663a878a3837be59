using System;
using System.Collections.Generic;
using System.Diagnostics;
using UiPath.Activities.RuntimeGovernance;
using Xunit;

namespace Enterprise.Tests.P237
{
    public class LogHelpersTests
    {
        private sealed class Rule : IRule
        {
            public bool IsEnabled => true;
            public string Id => "ST-SEC-001";
            public RuleActionType DefaultAction { get; set; }
            public IReadOnlyDictionary<string, IRuleParameter> Parameters { get; } = new Dictionary<string, IRuleParameter>();
        }

        [Fact]
        public void A_rules_action_gives_its_log_level_and_an_undefined_action_throws()
        {
            Assert.Equal(TraceEventType.Verbose, LogHelpers.GetLogTraceTypeFromRule(new Rule { DefaultAction = RuleActionType.Verbose }));
            Assert.Equal(TraceEventType.Information, LogHelpers.GetLogTraceTypeFromRule(new Rule { DefaultAction = RuleActionType.Info }));
            Assert.Equal(TraceEventType.Warning, LogHelpers.GetLogTraceTypeFromRule(new Rule { DefaultAction = RuleActionType.Warning }));
            Assert.Equal(TraceEventType.Error, LogHelpers.GetLogTraceTypeFromRule(new Rule { DefaultAction = RuleActionType.Error }));
            Assert.Throws<ArgumentOutOfRangeException>(() => LogHelpers.GetLogTraceTypeFromRule(new Rule { DefaultAction = (RuleActionType)7 }));
        }

        [Fact]
        public void A_violation_message_names_rule_and_activity_and_adds_a_recommendation_line_only_when_given()
        {
            Assert.Equal("R1: Click: failed", LogHelpers.CreateMessage("R1", "Click", "failed", " "));
            Assert.Equal("R1: Click: failed" + Environment.NewLine + "Use a secure string.",
                LogHelpers.CreateMessage("R1", "Click", "failed", "Use a secure string."));
        }
    }
}
