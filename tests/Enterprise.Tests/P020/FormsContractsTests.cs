using System.Collections.Generic;
using UiPath.Studio.Activities.Api.Forms;
using Xunit;

namespace Enterprise.Tests.P020
{
    public class FormsContractsTests
    {
        [Fact]
        public void Event_names_join_the_prefix_and_the_event()
        {
            Assert.Equal("form.changed", Constants.FormatEventName(Constants.FormEventPrefix, Constants.ChangedEvent));
        }

        [Fact]
        public void Builder_derives_a_changed_copy_and_leaves_built_objects_alone()
        {
            var translations = new Dictionary<string, string> { ["ok"] = "OK" };
            var original = new FormIoDesignProperties("dark", true, translations, "en", ".a{}");

            var builder = new FormIoDesignProperties.FormIoDesignPropertiesBuilder(original).WithLanguage("fr");
            var french = builder.Build();
            var light = builder.WithTheme("light").Build();

            Assert.Equal(("dark", true, "fr", ".a{}"), (french.Theme, french.ShowTriggerButton, french.Language, french.CustomStyle));
            Assert.Same(translations, french.Translations);
            Assert.Equal("dark", french.Theme);
            Assert.Equal("light", light.Theme);
            Assert.Equal("en", original.Language);
            Assert.Null(new FormIoDesignProperties.FormIoDesignPropertiesBuilder(null).Build().Theme);
        }
    }
}
