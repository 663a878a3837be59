using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity.Identity
{
    /// <summary>
    /// User validation where user names and emails are unique within the user's partition
    /// (MasterPartitionId) rather than across the whole store.
    /// </summary>
    internal class MultiTenantUserValidator : IUserValidator<ApplicationUser>
    {
        private readonly IMultiTenantUserStore _store;
        private readonly IdentityErrorDescriber _describer;

        public MultiTenantUserValidator(IMultiTenantUserStore store, IdentityErrorDescriber describer = null)
        {
            _store = store;
            _describer = describer ?? new IdentityErrorDescriber();
        }

        public async Task<IdentityResult> ValidateAsync(UserManager<ApplicationUser> manager, ApplicationUser user)
        {
            var errors = new List<IdentityError>();
            var userName = await manager.GetUserNameAsync(user);
            var allowed = manager.Options.User.AllowedUserNameCharacters;
            if (string.IsNullOrWhiteSpace(userName))
            {
                errors.Add(_describer.InvalidUserName(userName));
            }
            else if (!string.IsNullOrEmpty(allowed) && userName.Any(c => !allowed.Contains(c)))
            {
                errors.Add(_describer.InvalidUserName(userName));
            }
            else
            {
                var owner = await _store.FindByNameAndPartitionAsync(manager.NormalizeName(userName), user.MasterPartitionId);
                if (owner != null && owner.Id != user.Id)
                    errors.Add(_describer.DuplicateUserName(userName));
            }

            if (manager.Options.User.RequireUniqueEmail)
            {
                var email = await manager.GetEmailAsync(user);
                if (string.IsNullOrWhiteSpace(email))
                {
                    errors.Add(_describer.InvalidEmail(email));
                }
                else
                {
                    var owner = await _store.FindByEmailAndPartitionAsync(manager.NormalizeEmail(email), user.MasterPartitionId);
                    if (owner != null && owner.Id != user.Id)
                        errors.Add(_describer.DuplicateEmail(email));
                }
            }

            return errors.Count > 0 ? IdentityResult.Failed(errors.ToArray()) : IdentityResult.Success;
        }
    }
}
