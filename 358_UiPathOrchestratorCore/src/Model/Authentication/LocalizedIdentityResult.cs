using System.Linq;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Resources.Util;
using IdentityServerResult = UiPath.IdentityServer.Client.Models.IdentityResult;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    /// <summary>
    /// The outcome of a change to a user, with its errors in the user's language.
    /// </summary>
    public class LocalizedIdentityResult : IdentityResult
    {
        public static new LocalizedIdentityResult Success { get; } = new LocalizedIdentityResult { Succeeded = true };

        /// <summary>
        /// The identity service's answer for the user: its errors, or the generic identity error
        /// when the service gave no answer.
        /// </summary>
        public static LocalizedIdentityResult From(IdentityServerResult result, UiUser user)
        {
            if (result?.Succeeded == true)
            {
                return Success;
            }

            var localized = new LocalizedIdentityResult();
            var errors = result?.Errors?.Select(e => new IdentityError { Code = e.Code, Description = e.Description }).ToList();
            if (errors == null || errors.Count == 0)
            {
                errors = new() { new IdentityError { Code = "Identity_DefaultError", Description = Translator.Translate("Identity_DefaultError", user?.UserName) } };
            }

            foreach (var error in errors)
            {
                localized.AddError(error);
            }

            return localized;
        }

        private void AddError(IdentityError error) => ((System.Collections.Generic.List<IdentityError>)Errors).Add(error);
    }
}
