extern alias P084;

using System.Linq;
using P084::UiPath.Semantic.Activities.Models;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>A regrouping during a multi-row paste: rows already pasted go, so none is pasted twice.</summary>
    public class ExecutionGroupsTests
    {
        [Fact]
        public void Removing_pasted_rows_drops_the_emptied_groups_and_numbers_the_rest_by_position()
        {
            var first = ExecutionGroup.FromRow(0, 0);
            first.AddRow(1);
            var groups = new ExecutionGroups(new[] { first, ExecutionGroup.FromRow(1, 2), ExecutionGroup.FromRow(2, 3) });
            Assert.NotEqual(new ExecutionGroups(new[] { ExecutionGroup.FromAllRows(4) }), groups);

            groups.RemoveRows(new[] { 0, 1, 3 });

            var left = Assert.Single(groups.Groups);
            Assert.Equal(0, left.Index);
            Assert.Equal(new[] { 2 }, left.Rows.ToArray());
            Assert.Equal(new ExecutionGroups(new[] { ExecutionGroup.FromRow(0, 2) }), groups);
        }
    }
}
