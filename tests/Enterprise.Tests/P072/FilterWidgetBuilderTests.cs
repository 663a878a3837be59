using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class FilterWidgetBuilderTests
    {
        public enum Field { Name, Size }
        public enum Comparison { Equals, Contains }
        public enum Logic { And, Or }

        [Fact]
        public void A_group_of_an_enum_filter_is_built_with_the_filter_criteria()
        {
            var builder = new FilterWidgetBuilder().AddLogicalOperator(Logic.And);
            builder.AddCriteria(Field.Name).WithOperators<Comparison>().AndLiteral<string>();
            builder.AddCriteria(Field.Size).WithOperators<Comparison>().AndLiteral<int>();
            builder.AddGroup(1).AddCondition(Field.Size, Comparison.Equals, 3);

            var model = ((IPersistenceWidget)builder.Build()).Model;

            var group = Assert.Single(model.Groups);
            Assert.Equal(1, group.OrderIndex);
            Assert.Equal(typeof(int), Assert.Single(group.Collection.Conditions).ValueType);
            group.Collection.AddNew();
            Assert.Equal(Field.Name, group.Collection.Conditions[1].Criteria);
        }
    }
}
