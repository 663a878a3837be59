using System;
using System.Activities.DesignViewModels;
using System.Collections;
using System.Linq;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class EnumDataSourceBuilderTests
    {
        public enum Size { Small = 2, Large = 1, Medium = 3 }

        [Flags]
        public enum Access { None = 0, Read = 1, Write = 2, Delete = 4 }

        [Fact]
        public void An_enum_lists_its_members_by_name_and_finds_one_by_id()
        {
            IDataSource source = EnumDataSourceBuilder<Size>.Build();

            Assert.Equal(new[] { "Large", "Medium", "Small" }, source.Items.Select(i => i.Label));
            Assert.False(source.IsMultipleChoice);
            Assert.Equal(Size.Medium, source.FindSingleSelection("3"));
            Assert.Equal(new object[] { Size.Large, Size.Medium, Size.Small }, ((IEnumerable)source.Search("")).Cast<object>());
            Assert.Equal(new object[] { Size.Small }, ((IEnumerable)source.Search("sm")).Cast<object>());
            Assert.Throws<ArgumentException>(() => source.FindMultipleSelection(new[] { "1", "2" }));
        }

        [Fact]
        public void A_flags_enum_known_at_run_time_combines_and_splits_selections()
        {
            IDataSource source = EnumDataSourceBuilder.Configure(typeof(Access), DataSourceEnumOrder.OrderById).Build();

            Assert.True(source.IsMultipleChoice);
            Assert.Equal(Access.Read | Access.Delete, source.FindMultipleSelection(new[] { "Read", "Delete" }));
            Assert.Equal(new[] { "Read", "Write" }, source.CurrentSelection(Access.Read | Access.Write).Select(i => i.Label));

            var withOptions = EnumDataSourceBuilder.Configure(typeof(Access)).WithOptions(new DataSourceOptions()).Build();
            Assert.Equal(new[] { "Delete", "None", "Read", "Write" }, withOptions.Items.Select(i => i.Label));
        }
    }
}
