using System.Activities;
using System.Activities.ViewModels;
using Xunit;

namespace Enterprise.Tests.P072
{
    public class ActivityMetadataServiceTests
    {
        /// <summary>An activity whose assembly ships its metadata file and resources.</summary>
        public class SendMail : Activity { }

        [Fact]
        public void Property_metadata_is_read_from_the_assembly_and_localized()
        {
            var properties = new StudioWebActivityMetadataService().GetPropertiesMetadata(typeof(SendMail));

            var to = properties["To"];
            Assert.Equal("Recipient", to.DisplayName);
            Assert.Equal("Who gets the mail", to.Tooltip);
            Assert.True(to.IsRequired && to.IsPrincipal);
            Assert.Equal("Input", to.Category.DisplayName);
            // A key that the resources lack is shown as it is.
            Assert.Equal("SendMail_Body_NotTranslated", properties["Body"].DisplayName);
            // A property without a tooltip key has no tooltip.
            Assert.Null(properties["Body"].Tooltip);
        }

        [Fact]
        public void An_activity_without_metadata_has_no_properties()
        {
            Assert.Empty(StudioWebActivityMetadataService.Default.GetPropertiesMetadata(typeof(ActivityMetadataServiceTests)));
        }
    }
}
