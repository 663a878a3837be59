/*
 * ASP.NET Identity validator for UiUser that collects every error instead of stopping at the
 * first. It returns Failed with all messages, or Success when the list is empty.
 */
using Microsoft.AspNet.Identity;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Services.Users
{
	public class UiUserValidator : IIdentityValidator<UiUser>
	{
		public async Task<IdentityResult> ValidateAsync(UiUser item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			var list = new List<string>();
			ValidateUserName(item, list);
			// The MailAddress that is returned is ignored; only the entries added to the list
			// affect the result.
			ValidateEmailAsync(item, list);
			if (list.Count > 0)
			{
				return IdentityResult.Failed(list.ToArray());
			}
			return IdentityResult.Success;
		}

		private static void ValidateUserName(UiUser user, ICollection<string> errors)
		{
			if (string.IsNullOrWhiteSpace(user.UserName))
			{
				errors.Add("Name cannot be null or empty.");
			}
		}

		private static MailAddress ValidateEmailAsync(UiUser user, ICollection<string> errors)
		{
			var email = user.EmailAddress;
			// An empty or whitespace email passes; only a non-empty address that MailAddress
			// rejects, such as "abc", adds an error.
			if (!string.IsNullOrWhiteSpace(email))
			{
				try
				{
					return new MailAddress(email);
				}
				catch (FormatException)
				{
					errors.Add(string.Format("Email '{0}' is invalid", email));
				}
			}
			return null;
		}
	}
}
