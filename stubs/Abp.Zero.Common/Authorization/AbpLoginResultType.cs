namespace Abp.Authorization
{
    /// <summary>
    /// The result of a sign-in attempt.
    /// </summary>
    public enum AbpLoginResultType : byte
    {
        Success = 1,
        InvalidUserNameOrEmailAddress,
        InvalidPassword,
        UserIsNotActive,
        InvalidTenancyName,
        TenantIsNotActive,
        UserEmailIsNotConfirmed,
        UnknownExternalLogin,
        LockedOut
    }
}
