using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;
using Xunit;

namespace Enterprise.Tests.P091;

public class TablesComposerTests
{
    private static TableInfoDto Table(string name, params TableInfoDto[] dependsOn) => new()
    {
        Schema = "tm",
        Name = name,
        AssociatedTables = dependsOn.ToList(),
        Columns = new List<ColumnDto> { new() { Name = "Id", IsPrivateKey = true }, new() { Name = "Name" } },
    };

    [Fact]
    public void Tables_come_after_what_they_depend_on_and_skipped_ones_are_left_out()
    {
        var projects = Table("Projects");
        var testCases = Table("TestCases", projects);
        var steps = Table("TestSteps", testCases, projects);
        var labels = Table("Labels", projects);

        var composed = new TablesComposer().Compose(new[] { steps, labels, testCases, projects }, new[] { Table("Labels") }, new[] { projects });

        Assert.Equal(new[] { "Projects", "TestCases", "TestSteps" }, composed.Select(t => t.Name));
        Assert.Equal(2, steps.AssociatedTables.Count);
    }

    [Fact]
    public void Cycles_and_tables_without_a_single_key_column_are_refused()
    {
        var projects = Table("Projects");
        var a = Table("A", projects);
        var b = Table("B", a);
        a.AssociatedTables.Add(b);
        var composite = Table("Composite", projects);
        composite.Columns.ForEach(c => c.IsPrivateKey = true);

        var cycle = Assert.Throws<InvalidOperationException>(() => new TablesComposer().Compose(new[] { projects, a, b }, null, new[] { projects }));
        Assert.Contains("tm.A", cycle.Message);
        Assert.Throws<InvalidOperationException>(() => new TablesComposer().Compose(new[] { projects, composite }, null, new[] { projects }));
    }
}
