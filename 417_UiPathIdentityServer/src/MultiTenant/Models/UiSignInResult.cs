namespace UiPath.IdentityServer.MultiTenant.Models
{
    using Microsoft.AspNetCore.Identity;

    /// <summary>
    /// Extended sign in result model containing error info too.
    /// </summary>
    public class UiSignInResult : SignInResult
    {
        /// <summary>
        /// The sign in error.
        /// </summary>
        public IdentityError Error { get; private set; }

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="signInResult">The sign in result object.</param>
        /// <param name="error">The error object.</param>
        public UiSignInResult(SignInResult signInResult, IdentityError error)
        {
            // Only the four outcome flags are copied from the wrapped result, so anything else
            // carried by a subclass of it is dropped here.
            Succeeded = signInResult.Succeeded;
            IsLockedOut = signInResult.IsLockedOut;
            IsNotAllowed = signInResult.IsNotAllowed;
            RequiresTwoFactor = signInResult.RequiresTwoFactor;
            Error = error;
        }

        /// <summary>
        /// Returns a string representation of the sign in result containing the error info too.
        /// </summary>
        public override string ToString()
        {
            // Error may be null for a successful result; the null-conditional access then leaves
            // the code and message empty instead of throwing.
            return $"{base.ToString()} ErrorCode: {Error?.Code}. ErrorMessage: {Error?.Description}.";
        }
    }
}
