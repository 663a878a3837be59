using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Orchestrator.Models.Account;
using Xunit;

namespace Enterprise.Tests.P248
{
    public class AccountModelsTests
    {
        private static List<string> Errors(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results.Select(r => r.ErrorMessage).ToList();
        }

        [Fact]
        public void Login_AcceptsABlankPassword_ButNotAMissingOne()
        {
            Assert.Empty(Errors(new LoginViewModel { UsernameOrEmailAddress = "admin", Password = "   " }));
            Assert.Single(Errors(new LoginViewModel { UsernameOrEmailAddress = "admin", Password = "" }));
        }

        [Fact]
        public void ResetPassword_RefusesPasswordsThatDoNotMatch_AndKeepsSecretsOutOfJson()
        {
            var model = new ResetPasswordViewModel { UserId = 3, Password = "secret1", ConfirmPassword = "secret2", Code = "c0de" };

            Assert.Equal(new[] { UiPath.Orchestrator.Resources.Server.Resource.Auth_PasswordsDontMatch }, Errors(model));
            Assert.Equal("{\"UserId\":3}", JsonConvert.SerializeObject(model));
        }

        [Fact]
        public void RegisterTenant_CapsNamesAndChecksTheEmail()
        {
            var model = new RegisterTenantViewModel { TenancyName = new string('t', 65), Name = "Ann", Surname = "Lee", EmailAddress = "not-an-email", Password = "pw" };

            Assert.Equal(2, Errors(model).Count);
            Assert.DoesNotContain("pw", JsonConvert.SerializeObject(model));
        }
    }
}
