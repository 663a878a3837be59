using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.AISolutions.Abstractions.Prompts;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using Xunit;

namespace Enterprise.Tests.P437;

public class PromptOptionsTests
{
    [Fact]
    public void RobotLogAnalysisSendsOnlyTheMessagesOfTheLogs()
    {
        var options = new AutomatedTestCaseRobotLogsAnalysisPromptOptions(new[]
        {
            new RobotLogDto { JobKey = Guid.NewGuid(), RobotName = "robot-1", Message = "Element not found" },
        });

        var logs = JArray.Parse(options.UserPromptProperties["RobotLogs"]);
        Assert.Equal(new[] { "Message" }, ((JObject)logs[0]).Properties().Select(p => p.Name));
        Assert.Equal("Element not found", (string)logs[0]["Message"]);
        Assert.Equal(("Insights", "AutomatedTestCaseRobotLogErrorAnalysis"), (options.Prompt.Category, options.Prompt.SubCategory));
    }

    [Fact]
    public void ManualStepLogAnalysisSendsTheStepTextsAndGenerationTheRequirement()
    {
        var manual = new ManualTestCaseTestStepLogsAnalysisPromptOptions(new[]
        {
            new TestStepLogDto { Description = "Open cart", ExpectedResult = "Cart shows", Comment = "Empty page", ClipboardData = "secret" },
        });
        var step = (JObject)JArray.Parse(manual.UserPromptProperties["TestStepLogs"])[0];
        Assert.Equal(new[] { "comment", "description", "expectedResult" }, step.Properties().Select(p => p.Name).OrderBy(n => n));
        Assert.Equal("ManualTestCaseLogErrorAnalysis", manual.Prompt.SubCategory);

        var generate = new GenerateTestCasesPromptOptions("Users sign in", "spec.txt");
        Assert.Equal(("Users sign in", "spec.txt"), (generate.UserPromptProperties["PLACE_HOLDER_REQ_DESC"], generate.UserPromptProperties["PLACE_HOLDER_REQ_ATT"]));
        Assert.Equal(("GenerateTestCases", null), (generate.Prompt.Category, generate.Prompt.SubCategory));
    }
}
