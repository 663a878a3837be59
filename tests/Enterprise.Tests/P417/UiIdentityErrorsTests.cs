using System.Linq;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Common;
using Xunit;

namespace Enterprise.Tests.P417
{
    public class UiIdentityErrorsTests
    {
        [Fact]
        public void TranslateErrorCode_ReplacesFrameworkCodes_AndKeepsOthers()
        {
            var describer = new IdentityErrorDescriber();
            var result = IdentityResult.Failed(describer.PasswordTooShort(8), new IdentityError { Code = "Custom" });

            UiIdentityErrors.TranslateErrorCode(result);
            UiIdentityErrors.TranslateErrorCode(result);

            Assert.Equal(new[] { UiIdentityErrorCodes.PasswordTooShort, "Custom" }, result.Errors.Select(e => e.Code));
        }

        [Fact]
        public void LockedOut_NamesTheUserInTheResourceText()
        {
            var error = UiIdentityErrors.LockedOut("bob");

            Assert.Equal(UiIdentityErrorCodes.UserLockedOut, error.Code);
            Assert.Equal(string.Format(UiPath.IdentityServer.Resources.Server.Resource.LockedOut, "bob"), error.Description);
        }
    }
}
