/*
 * Record of one login attempt: who tried, from which client, IP and browser, when, and the outcome
 * as a LoginAttemptResult.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class UserLoginAttempt
    {
        public long Id { get; set; }

        /// <summary>
        /// PartitionId and UserId are nullable, so an attempt can be stored without a known
        /// partition or user while still keeping TenantName and the typed name.
        /// </summary>
        public int? PartitionId { get; set; }

        public string TenantName { get; set; }

        public Guid? UserId { get; set; }

        public string UserNameOrEmailAddress { get; set; }

        public string ClientIpAddress { get; set; }

        public string ClientName { get; set; }

        public string BrowserInfo { get; set; }
        
        public LoginAttemptResult Result { get; set; }

        [Required]
        public DateTime CreationTime { get; set; }
        
        public ApplicationUser User { get; set; }
        public Partition Partition { get; set; }
    }

    /// <summary>
    /// Implicit values run 0 to 9 in declaration order, with Success as 0.
    /// </summary>
    public enum LoginAttemptResult
    {
        Success,
        InvalidPassword,
        UserIsNotActive,
        InvalidUserNameTenancyName,
        TenantIsNotActive,
        UserEmailIsNotConfirmed,
        UnknownExternalLogin,
        LockedOut,
        ExternalFailedAuthentication,
        ADLogin
    }
}
