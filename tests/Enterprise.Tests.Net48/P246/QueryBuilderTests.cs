using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Entities.Models.Api;
using UiPath.Studio.Plugin.Workflow.Contracts.Entities;
using UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;
using Xunit;

namespace Enterprise.Tests.P246
{
    public class QueryBuilderTests
    {
        private static readonly EntitiesMetadataInfo Entity = new EntitiesMetadataInfo { EntityName = "Invoice", FieldNames = new[] { "Amount", "Status" } };

        private static QueryBuilderWizardViewModel NewWizard()
        {
            var commands = new CommandFactory(null);
            SimpleQueryFilterViewModel.Factory simple = (parent, info) => new SimpleQueryFilterViewModel(commands, parent, info);
            GroupQueryViewModel.Factory group = (parent, info) => new GroupQueryViewModel(commands, simple, parent, info);
            return new QueryBuilderWizardViewModel(commands, simple, group, Entity);
        }

        [Fact]
        public void Ok_needs_a_name_valid_limits_and_every_row_valid_also_inside_groups()
        {
            var wizard = NewWizard();
            var okChanges = 0;
            wizard.OkCommand.CanExecuteChanged += (s, e) => okChanges++;
            Assert.False(wizard.OkCommand.CanExecute(null));

            wizard.FilterName = "Open invoices";
            Assert.True(wizard.OkCommand.CanExecute(null));

            wizard.AddGroupCommand.Execute(null);
            var group = (IGroupQueryViewModel)wizard.QueryFilters.Single();
            var row = (SimpleQueryFilterViewModel)group.SimpleQueryFilters.Single();
            Assert.False(wizard.OkCommand.CanExecute(null));

            var before = okChanges;
            row.Field = "Status";
            row.Operator = "=";
            row.Value = "Open";
            Assert.True(okChanges > before);
            Assert.True(wizard.OkCommand.CanExecute(null));

            wizard.SkipLimitFilter.Value = "-1";
            Assert.False(wizard.SkipLimitFilter.IsValid);
            Assert.False(wizard.OkCommand.CanExecute(null));
        }

        [Fact]
        public void Removing_the_last_row_of_a_group_removes_the_group_and_the_remove_command_uses_the_parent()
        {
            var wizard = NewWizard();
            wizard.AddRowCommand.Execute(null);
            wizard.AddGroupCommand.Execute(null);
            var group = (IGroupQueryViewModel)wizard.QueryFilters[1];

            Assert.True(wizard.RemoveFilter(group.SimpleQueryFilters.Single()));
            Assert.Single(wizard.QueryFilters);

            ((SimpleQueryFilterViewModel)wizard.QueryFilters[0]).RemoveCommand.Execute(null);
            Assert.Empty(wizard.QueryFilters);
            Assert.False(wizard.RemoveFilter(new SimpleQueryFilterViewModel(new CommandFactory(null), wizard, Entity)));
        }

        [Fact]
        public void A_group_model_joins_its_rows_by_its_operator_and_is_null_while_a_row_is_invalid()
        {
            var wizard = NewWizard();
            wizard.AddGroupCommand.Execute(null);
            var group = (GroupQueryViewModel)wizard.QueryFilters.Single();
            group.AddRow();
            Assert.Null(group.Model);

            foreach (SimpleQueryFilterViewModel row in group.SimpleQueryFilters)
            {
                row.Field = "Amount";
                row.Operator = ">";
                row.Value = "10";
            }
            group.LogicalOperator = QueryFilterLogicalOperator.Or;

            var model = group.Model;
            Assert.Equal(LogicalOperator.Or, model.LogicalOperator);
            Assert.Equal(2, model.QueryFilters.Count);
            Assert.Equal("Amount", model.QueryFilters[0].FieldName);
            Assert.Empty(model.FilterGroups);
        }

        [Fact]
        public void A_clone_holds_new_rows_and_drops_a_take_of_zero()
        {
            var wizard = NewWizard();
            wizard.FilterName = "Big";
            wizard.TakeLimitFilter.Value = "0";
            wizard.SkipLimitFilter.Value = "5";
            wizard.AddRowCommand.Execute(null);
            var row = (SimpleQueryFilterViewModel)wizard.QueryFilters[0];
            row.Field = "Amount";
            row.Operator = ">";

            var copy = (QueryBuilderWizardViewModel)wizard.Clone();
            var copiedRow = (SimpleQueryFilterViewModel)copy.QueryFilters.Single();
            copiedRow.Field = "Status";

            Assert.Equal("Amount", row.Field);
            Assert.Same(copy, copiedRow.Parent);
            Assert.Null(copy.TakeLimitFilter.Value);
            Assert.Equal("5", copy.SkipLimitFilter.Value);
            Assert.Equal("Big", copy.FilterName);
        }

        [Fact]
        public void A_limit_takes_digits_only_and_an_empty_value_only_when_it_is_not_required()
        {
            var take = new LimitFilterViewModel(LimitFilterOperator.Take);
            var changes = new List<string>();
            take.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            take.Value = "1.5";
            Assert.False(take.IsValid);
            Assert.Contains("IsValid", changes);
            take.Value = "007";
            Assert.True(take.IsValid);
            take.Value = "";
            Assert.True(take.IsValid);

            var skip = new LimitFilterViewModel(LimitFilterOperator.Skip, "0", true);
            skip.Value = "";
            Assert.False(skip.IsValid);
            Assert.Equal(UiPath.Studio.Plugin.Workflow.Testing.LocalizationResources.strings.LimitFilter_ErrorMessage, skip.GetErrors("Value").Cast<string>().Single());
        }
    }
}
