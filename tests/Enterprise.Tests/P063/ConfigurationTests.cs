using System.Linq;
using FluentValidation;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using Xunit;

namespace Enterprise.Tests.P063;

public class ConfigurationTests
{
    [Fact]
    public void SectionsWithoutTheKeys_KeepTheirDefaults()
    {
        var cleanup = JsonConvert.DeserializeObject<EntityCleanupConfiguration>("{}");
        var platform = JsonConvert.DeserializeObject<PlatformConfiguration>("{}");
        var search = JsonConvert.DeserializeObject<LuceneNetConfiguration>("{}");
        var identity = JsonConvert.DeserializeObject<IdentityServerConfiguration>("{}");

        Assert.Equal((500, 8), (cleanup.QueryBatchSize, platform.TokenTimeoutOffsetMinutes));
        Assert.True(cleanup.IsEmptyOrDefault() && platform.IsEmptyOrDefault() && search.IsEmptyOrDefault());
        Assert.Equal(new IdentityServerConfiguration().Scopes, identity.Scopes);
    }

    [Fact]
    public void SapLabelPrefixesReadFromASection_LeaveTheDefaultsOfOtherSections()
    {
        const string json = """{"ImpactAttachmentTags":["sap"],"TriggerType":"SapSessionTrigger","LabelPrefixMap":{"sapfunction":"FUNC"}}""";

        var read = JsonConvert.DeserializeObject<SapChangeImpactAnalysisConfiguration>(json);
        var untouched = new SapChangeImpactAnalysisConfiguration();

        Assert.Equal("FUNC", read.LabelPrefixMap["sapfunction"]);
        Assert.Equal(new[] { "sapprogram", "saptransaction" }, untouched.LabelPrefixMap.Keys.OrderBy(k => k));
    }

    [Fact]
    public void ValidationFailuresWithTheSameMessage_GiveAValidationError()
    {
        var validator = new InlineValidator<PlatformConfiguration>();
        validator.RuleFor(c => c.ResourceManagerUrl).NotEmpty().WithMessage("Licensing address is empty");
        validator.RuleFor(c => c.AccountantUrl).NotEmpty().WithMessage("Licensing address is empty");

        var error = new CustomValidationException(validator.Validate(new PlatformConfiguration()).Errors);

        Assert.Equal("Licensing address is empty", Assert.Single(error.Data.Keys.Cast<string>()));
    }
}
