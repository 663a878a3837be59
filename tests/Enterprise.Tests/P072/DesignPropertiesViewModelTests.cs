using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class DesignPropertiesViewModelTests
    {
        /// <summary>An activity's view model as a designer writes it: properties and one rule.</summary>
        public class GreetingViewModel : DesignPropertiesViewModel
        {
            public GreetingViewModel() : base(null) { }

            [Required]
            public DesignProperty<string> Name { get; set; } = new DesignProperty<string>();

            public DesignProperty<string> Greeting { get; set; } = new DesignProperty<string>();

            protected override void InitializeRules()
            {
                Rule(nameof(Name), () => Greeting.Value = "Hello " + Name.Value);
            }
        }

        public class BrokenViewModel : DesignPropertiesViewModel
        {
            public BrokenViewModel() : base(null) { }

            public DesignProperty<int> Count { get; set; } = new DesignProperty<int>();

            public bool RegisterTwice { get; set; }

            protected override void InitializeRules()
            {
                Rule("Fails", () => throw new InvalidOperationException("rule broke"));
                Rule(nameof(Count), () => Count.Value = 7);
                if (RegisterTwice)
                    Rule(nameof(Count), () => { });
            }
        }

        /// <summary>A rule that follows a plain notifying object, registered by hand.</summary>
        public class TagsViewModel : DesignPropertiesViewModel
        {
            public TagsViewModel() : base(null) { }

            public ObservableCollection<string> Tags { get; } = new ObservableCollection<string>();

            public DesignProperty<int> TagCount { get; set; } = new DesignProperty<int>();

            protected override void InitializeRules()
            {
                Rule("CountTags", () => TagCount.Value = Tags.Count);
            }

            protected override void ManualRegisterDependencies()
            {
                RegisterDependency(Tags, nameof(Tags.Count), "CountTags");
            }
        }

        [Fact]
        public async Task Initialize_loads_stored_values_and_runs_rules()
        {
            var vm = new GreetingViewModel();
            await vm.InitializeAsync(new[] { new DisplayPropertyValue(nameof(GreetingViewModel.Name), "Ann") });

            // Base type properties come first, then the declared order.
            Assert.Equal(new[] { "DisplayName", "Name", "Greeting" }, vm.Properties.Select(p => p.Name));
            Assert.Equal("Hello Ann", vm.Greeting.Value);
        }

        [Fact]
        public async Task Accepting_an_edit_reruns_the_dependent_rule_and_reports_changed_properties()
        {
            var vm = new GreetingViewModel();
            await vm.InitializeAsync(new[] { new DisplayPropertyValue(nameof(GreetingViewModel.Name), "Ann") });

            vm.Name.Value = "Bob";
            var result = await vm.AcceptChangesAsync();

            Assert.Equal("Hello Bob", vm.Greeting.Value);
            Assert.Contains("Name", result.ChangedPropertyNames);
            Assert.Contains("Greeting", result.ChangedPropertyNames);
        }

        [Fact]
        public async Task Accepting_reruns_a_rule_registered_on_a_plain_notifying_object()
        {
            var vm = new TagsViewModel();
            await vm.InitializeAsync();

            vm.Tags.Add("a");
            vm.Tags.Add("b");
            await vm.AcceptChangesAsync();

            Assert.Equal(2, vm.TagCount.Value);
        }

        [Fact]
        public async Task A_required_property_without_value_is_a_validation_error()
        {
            var vm = new GreetingViewModel();
            await vm.InitializeAsync();

            Assert.Contains(vm.ValidationErrors, e => e.MemberNames.Contains("Name"));
        }

        [Fact]
        public async Task Duplicate_stored_values_are_rejected()
        {
            var vm = new GreetingViewModel();
            var values = new[] { new DisplayPropertyValue("Name", "a"), new DisplayPropertyValue("Name", "b") };

            await Assert.ThrowsAsync<InvalidOperationException>(() => vm.InitializeAsync(values).AsTask());
        }
    
        [Fact]
        public async Task A_failing_rule_is_reported_and_the_other_rules_still_run()
        {
            var vm = new BrokenViewModel();
            await vm.InitializeAsync();

            Assert.Equal(7, vm.Count.Value);
            Assert.Contains(vm.ValidationErrors, e => e.ErrorMessage.Contains("rule broke"));
        }

        [Fact]
        public async Task Two_rules_of_one_name_are_refused()
        {
            var vm = new BrokenViewModel { RegisterTwice = true };

            var ex = await Assert.ThrowsAsync<ArgumentException>(() => vm.InitializeAsync().AsTask());
            Assert.Contains("duplicate rule name: Count", ex.Message);
        }
    
        [Fact]
        public void An_argument_holding_a_literal_gives_its_value()
        {
            var count = new DesignInArgument<int> { Value = new InArgument<int>(3) };
            var empty = new DesignInArgument<int>();

            Assert.True(count.TryGetLiteralValue(out var value));
            Assert.Equal(3, value);
            Assert.False(empty.TryGetLiteralValue(out _));
        }
    }
}
