using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.TaskCapture;
using Xunit;

namespace Enterprise.Tests.P063;

public class CommonTests
{
    private sealed record Item(string Name, int Rank);

    private static readonly IQueryable<Item> Items = new[] { new Item("b", 2), new Item("a", 3), new Item("c", 1) }.AsQueryable();

    [Theory]
    [InlineData("Rank desc", "a,b,c")]
    [InlineData("Name", "a,b,c")]
    [InlineData("Rank ASC", "c,b,a")]
    public void Sort_TakesTheODataForm(string query, string expected)
    {
        Assert.Equal(expected, string.Join(",", Items.Sort(query).Select(i => i.Name)));
    }

    [Fact]
    public void Sort_RejectsTheLegacyFormAndUnknownProperties()
    {
        Assert.Throws<ArgumentException>(() => Items.Sort("desc(Rank)"));
        Assert.ThrowsAny<ArgumentException>(() => Items.Sort("Missing desc"));
    }

#pragma warning disable CS0618
    [Fact]
    public void SortLegacy_TakesTheDirectionBeforeTheProperty()
    {
        Assert.Equal("a,b,c", string.Join(",", Items.SortLegacy("desc(Rank)").Select(i => i.Name)));
        Assert.Throws<ArgumentException>(() => Items.SortLegacy("Rank desc"));
    }
#pragma warning restore CS0618

    [Fact]
    public void ExtractStepDetails_TakesTheStepVariablesByName_UrlDecodedAndTrimmed()
    {
        var step = new TaskCaptureStep
        {
            Variables = new List<TaskCaptureVariable>
            {
                new() { Name = "StepDescription", Value = " " },
                new() { Name = "Application", Value = "Browser" },
                new() { Name = "StepTitle", Value = Uri.EscapeDataString("<p>Open the login page</p>") }
            }
        };

        Assert.Equal(("Open the login page", string.Empty), step.ExtractStepDetails());
        Assert.Equal((string.Empty, string.Empty), new TaskCaptureStep().ExtractStepDetails());
    }
}
