/*
 * Checks a password against a regular expression read from the complexity setting of the user's
 * master partition, either the partition-specific value or the default. When no setting exists,
 * every non-null password passes. Otherwise a password that does not match yields a single
 * identity error built from the complexity error.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.ExtensionMethods;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    internal class MultiTenantPasswordValidator : PasswordValidator<ApplicationUser>
    {
        private readonly ISettingService _settingService;

        public MultiTenantPasswordValidator(ISettingService settingService)
            : base(null)
        {
            _settingService = settingService;
        }

        public override async Task<IdentityResult> ValidateAsync(UserManager<ApplicationUser> manager, ApplicationUser user, string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var json = await _settingService.GetPartitionSpecificOrDefaultSettingAsync("Auth.Password.PasswordComplexity", user.MasterPartitionId);
            // Empty or missing setting text means no complexity rule applies.
            if (string.IsNullOrEmpty(json))
            {
                return IdentityResult.Success;
            }

            var settingValueAsObject = JsonConvert.DeserializeObject<PasswordComplexitySetting>(json);
            var regex = new System.Text.RegularExpressions.Regex(settingValueAsObject.RegexComplexity.Regex);
            // IsMatch succeeds on a match anywhere in the password unless the pattern anchors
            // itself; for example, the pattern [0-9] accepts abc1.
            var matches = regex.IsMatch(password);
            if (!matches)
            {
                var identityError = UiIdentityErrors.PasswordRequiresComplexity();
                // The custom error's code is converted to a string to fit IdentityError.
                return IdentityResult.Failed(new IdentityError() { Code = identityError.Code.ToString(), Description = identityError.Description });
            }

            return IdentityResult.Success;
        }
    }
}
