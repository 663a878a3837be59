/*
 * Carries a token string with its expiry, optional issue time and issuer.
 */
using System;

namespace UiPath.Semantic.Activities.Models
{
	internal class TokenWithExpiration
	{
		public string Value { get; init; }

		public DateTimeOffset Expiration { get; init; }

		public DateTimeOffset? IssuedAt { get; init; }

		public string Issuer { get; init; }

		public bool IsRefreshRequired(DateTime now)
		{
			// Refresh is due from one minute before expiry: with Expiration at 10:00, any now
			// after 09:59 returns true.
			return now > Expiration.AddMinutes(-1.0);
		}
	}
}
