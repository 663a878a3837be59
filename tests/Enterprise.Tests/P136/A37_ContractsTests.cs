using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using Xunit;

namespace Enterprise.Tests.P136
{
    /// <summary>The contracts' own logic that the workflow plug-in calls.</summary>
    public class A37_ContractsTests
    {
        [Fact]
        public void An_item_result_made_from_errors_is_invalid_and_the_pass_tells_their_descriptions()
        {
            var valid = ItemValidationResult.CreateValidResult();
            var failed = ItemValidationResult.CreateResult(new[] { new ErrorSource("Missing argument", "Main.xaml"), new ErrorSource("Bad expression") });

            Assert.True(valid.IsValid);
            Assert.Empty(valid.Errors);
            Assert.False(failed.IsValid);
            Assert.Equal(2, failed.Errors.Count);

            var pass = failed.AsValidationOperationResult(null);
            Assert.Equal(new[] { "Bad expression", "Missing argument" }, pass.ValidationMessage.Split('\n').Select(l => l.Trim()).OrderBy(l => l));
            Assert.Equal(string.Empty, ValidationOperationResult.Valid.ValidationMessage);
        }

        [Fact]
        public void The_business_profile_makes_business_projects_and_any_other_key_development_ones()
        {
            Assert.Equal(UiPath.Project.ProjectData.ProjectProfile.Business, ProfileKeys.ToProjectProfile(ProfileConstants.Business));
            Assert.Equal(UiPath.Project.ProjectData.ProjectProfile.Development, ProfileKeys.ToProjectProfile(null));
            Assert.Equal(UiPath.Project.ProjectData.ProjectProfile.Development, ProfileKeys.ToProjectProfile(ProfileKeys.Development));
        }
    }
}
