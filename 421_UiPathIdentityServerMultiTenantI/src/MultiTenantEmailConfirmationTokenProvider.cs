/*
 * Creates and checks email confirmation tokens. A payload of creation time, user id and purpose is
 * serialized with the stream helpers, encrypted by the data protector inherited from the base
 * provider, and Base64-encoded. Validation reverses those steps in the same field order. It
 * accepts the token only if it is unexpired, belongs to the given user, carries the same purpose
 * and has no trailing data.
 */
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.MultiTenant.Identity
{
    public class MultiTenantEmailConfirmationTokenProvider : DataProtectorTokenProvider<ApplicationUser>
    {
        public string Name => nameof(MultiTenantEmailConfirmationTokenProvider);

        /// <summary>
        /// Name under which the provider is registered with identity; it differs from the value of
        /// the Name property.
        /// </summary>
        public const string EmailConfirmationTokenProvider = "EmailConfirmationTokenProvider";


        public MultiTenantEmailConfirmationTokenProvider(IDataProtectionProvider dataProtectionProvider, IOptions<DataProtectionTokenProviderOptions> options, ILogger<DataProtectorTokenProvider<ApplicationUser>> logger)
            : base(dataProtectionProvider, options, logger)
        {
        }

        public override async Task<string> GenerateAsync(string purpose, UserManager<ApplicationUser> manager, ApplicationUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // The field order here (time, user id, purpose) must match the read order in
            // ValidateAsync, or no token will validate.
            var ms = new MemoryStream();
            var userId = await manager.GetUserIdAsync(user);
            using (var writer = ms.CreateWriter())
            {
                writer.Write(DateTimeOffset.UtcNow);
                writer.Write(userId);
                // A null purpose is written as an empty string, so such a token validates only
                // when an empty purpose, not null, is passed to ValidateAsync.
                writer.Write(purpose ?? "");
            }
            // The bytes are taken only after the writer's using block has ended, so every written
            // field is in the stream.
            var protectedBytes = Protector.Protect(ms.ToArray());
            return Convert.ToBase64String(protectedBytes);
        }

        public override async Task<bool> ValidateAsync(string purpose, string token, UserManager<ApplicationUser> manager, ApplicationUser user)
        {
            try
            {
                var unprotectedData = Protector.Unprotect(Convert.FromBase64String(token));
                var ms = new MemoryStream(unprotectedData);
                using (var reader = ms.CreateReader())
                {
                    var creationTime = reader.ReadDateTimeOffset();
                    // Example: with a one-day lifespan, a token created at noon is rejected from
                    // just after noon the next day.
                    var expirationTime = creationTime + Options.TokenLifespan;
                    if (expirationTime < DateTimeOffset.UtcNow)
                    {
                        Logger.LogDebug("ValidateAsync failed: the expiration time is invalid.");
                        return false;
                    }

                    var userId = reader.ReadString();
                    var actualUserId = await manager.GetUserIdAsync(user);
                    if (userId != actualUserId)
                    {
                        Logger.LogDebug("ValidateAsync failed: did not find expected UserId.");
                        return false;
                    }

                    var purp = reader.ReadString();
                    if (!string.Equals(purp, purpose))
                    {
                        Logger.LogDebug($"ValidateAsync failed: did not find expected purpose. '{{ActualPurpose}}' does not match the expected purpose '{{ExpectedPurpose}}'.", purpose, purp);
                        return false;
                    }

                    // Any bytes left after the purpose make the token invalid.
                    if (reader.PeekChar() != -1)
                    {
                        Logger.LogDebug("ValidateAsync failed: unexpected end of input.");
                        return false;
                    }
                    return true;
                }
            }
            catch
            {
                // Do not leak exception
                Logger.LogDebug("ValidateAsync failed: unhandled exception was thrown.");
            }
            // Malformed Base64, a payload the protector cannot decrypt, truncated data or invalid
            // UTF-8 all throw and end up here, returning false instead of an exception.
            return false;
        }
    }
}
