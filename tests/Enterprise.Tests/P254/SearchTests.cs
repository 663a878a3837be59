using System;
using System.Linq;
using Enterprise.Tests.P091;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using Xunit;

namespace Enterprise.Tests.P254;

/// <summary>
/// The module's search runs on SQL Server's full-text CONTAINS, which no other database has: the
/// queries are built here by the program's own context on SQL Server options, as the web program
/// gives them, and read as the SQL they become; running them needs the server.
/// </summary>
public class SearchTests
{
    [Fact]
    public void Test_cases_requirements_and_test_sets_are_searched_by_key_or_name_with_the_term_as_one_quoted_phrase_passed_as_a_parameter()
    {
        var services = TmhTestServices.Create();
        TestManagementServiceProviderSetup.AddDbContext(services, new DbContextOptionsBuilder().UseSqlServer("Server=127.0.0.1,1;Database=TestManager").Options);
        using var provider = services.BuildServiceProvider();
        using var db = provider.GetRequiredService<TestManagementDbContext>();
        var search = new SqlServerSearchQueryProvider();

        var sql = db.Set<TestCaseEntity>().Where(search.GetFilterLambda<TestCaseEntity>("pay \"card\"*")).ToQueryString();

        Assert.Equal(new[] { (typeof(TestCaseEntity), ObjectType.TestCase), (typeof(RequirementEntity), ObjectType.Requirement), (typeof(TestSetEntity), ObjectType.TestSet) },
            search.SearchableEntities);
        Assert.Contains(sql.Split('\n'), line => line.StartsWith("DECLARE @") && line.EndsWith("N'\"pay card*\"';"));
        var where = sql[sql.IndexOf("WHERE", StringComparison.Ordinal)..];
        Assert.Matches(@"CONTAINS\(\[t\]\.\[ObjKey\], @\w+\) OR CONTAINS\(\[t\]\.\[Name\], @\w+\)", where);
    }
}
