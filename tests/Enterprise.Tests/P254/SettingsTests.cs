using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;
using Xunit;

namespace Enterprise.Tests.P254;

public class SettingsTests
{
    [Fact]
    public void An_unknown_setting_key_and_an_internal_setting_are_refused_before_their_values_are_checked()
    {
        using var host = new TestManagementHost();
        var validation = host.Get<ISettingValidationService>();

        var unknown = Assert.Throws<CustomInvalidOperationException>(() => validation.ValidateModel(new SetSetting { Key = "Colours", Value = new JObject() }));
        var internalSetting = Assert.Throws<CustomInvalidOperationException>(() => validation.ValidateModel(new SetSetting { Key = "InstallationData", Value = new JObject() }));

        Assert.Contains("Colours", unknown.Message);
        Assert.Contains("InstallationData", internalSetting.Message);
    }
}
