using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using UiPath.IdentityServer.Web.Models.Input;
using Xunit;

namespace Enterprise.Tests.P336
{
    public class LoginInputModelTests
    {
        [Fact]
        public void Validation_RequiresUserAndPassword_ButNotTenant()
        {
            var model = new LoginInputModel { Tenant = null, UsernameOrEmail = "bob" };
            var results = new List<ValidationResult>();

            Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), results, true));
            Assert.Equal(new[] { nameof(LoginInputModel.Password) }, results.SelectMany(r => r.MemberNames));

            model.Password = "secret";
            Assert.True(Validator.TryValidateObject(model, new ValidationContext(model), results = new List<ValidationResult>(), true));
        }
    }
}
