using System;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient.Server;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Models;
using Xunit;

namespace Enterprise.Tests.P318;

public class EntityFrameworkHelpersTests
{
    [Fact]
    public void Tuples_become_a_table_parameter_with_item_n_in_column_value_n()
    {
        var (a, b, c, d) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());

        var parameter = TupleTvpCollection.CreateAsSqlParameter(new[] { (a, b, c, d) }, "@deps", "resx");

        Assert.Equal("@deps", parameter.ParameterName);
        Assert.Equal(SqlDbType.Structured, parameter.SqlDbType);
        Assert.Equal("[resx].[TupleGuidGuidGuidGuid]", parameter.TypeName);
        var record = Assert.Single((TupleTvpCollection)parameter.Value);
        Assert.Equal(new[] { "Value1", "Value2", "Value3", "Value4" }, Enumerable.Range(0, 4).Select(record.GetName));
        Assert.Equal(new object[] { a, b, c, d }, Enumerable.Range(0, 4).Select(record.GetValue));

        Assert.Null(TupleTvpCollection.CreateAsSqlParameter(Array.Empty<(Guid, Guid, Guid, Guid)>(), "@deps", "resx").Value);
    }

    [Fact]
    public void Tags_match_whatever_their_case_and_surrounding_blanks_and_dependencies_match_by_their_two_ends()
    {
        Assert.Equal(Tag.Normalize("Region"), Tag.Normalize(" REGION "));
        Assert.NotEqual(Tag.Normalize("Region"), Tag.Normalize("Regions"));
        Assert.Null(Tag.Normalize(null));

        var stored = new EntityDependency { EntityId = 1, DependsOnId = 2, TenantKey = Guid.NewGuid() };
        Assert.Contains(new EntityDependency { EntityId = 1, DependsOnId = 2, TenantKey = Guid.NewGuid() },
            new[] { stored }.ToHashSet(EntityDependency.EqualityComparer));
        Assert.DoesNotContain(new EntityDependency { EntityId = 2, DependsOnId = 1 }, new[] { stored }.ToHashSet(EntityDependency.EqualityComparer));
    }
}
