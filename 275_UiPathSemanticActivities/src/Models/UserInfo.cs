/*
 * Holds a user's name, email, verification and sign-in details and derives display strings from
 * them. Initials and full name both fall back from both names, to one name, to the part of the
 * email before '@', and give null when nothing is usable.
 */
namespace UiPath.Semantic.Activities.Models
{
	internal class UserInfo
	{
		/// <summary>
		/// Delegates the shared fields to the other constructor, then adds the environment.
		/// </summary>
		public UserInfo(string firstName, string lastName, string email, UiPath.Semantic.Activities.Enums.EnvironmentVersion? loggedInEnvironment, bool? isEmailVerified)
			: this(firstName, lastName, email, isEmailVerified)
		{
			LoggedInEnvironment = loggedInEnvironment;
		}

		public UserInfo(string firstName, string lastName, string email, bool? isEmailVerified = null)
		{
			FirstName = firstName;
			LastName = lastName;
			Email = email;
			IsEmailVerified = isEmailVerified;
		}

		public string FirstName { get; init; }

		public string LastName { get; init; }

		public string Email { get; init; }

		public bool? IsEmailVerified { get; init; }

		/// <summary>
		/// Set only through an object initializer; neither constructor assigns it.
		/// </summary>
		public bool IsLoggedInAssistant { get; init; }

		/// <summary>The environment the user signed in to; null when the sign-in does not tell.</summary>
		public UiPath.Semantic.Activities.Enums.EnvironmentVersion? LoggedInEnvironment { get; init; }

		public string GetUserShortName()
		{
			string userInitials = GetUserInitials();
			// Upper-cases the initials; null or empty initials give null, as for an email with
			// nothing before '@'.
			if (!string.IsNullOrEmpty(userInitials))
			{
				return userInitials.ToUpperInvariant();
			}
			return null;
		}

		public string GetUserInitials()
		{
			if (!string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName))
			{
				return FirstName.Substring(0, 1) + LastName.Substring(0, 1);
			}
			if (!string.IsNullOrWhiteSpace(FirstName))
			{
				// With one name only, its first two characters are used, or the whole name if it
				// is one character: FirstName "Ab" alone gives "Ab", shown as "AB".
				return ((FirstName.Length != 1) ? FirstName.Substring(0, 2) : FirstName);
			}
			if (!string.IsNullOrWhiteSpace(LastName))
			{
				return ((LastName.Length != 1) ? LastName.Substring(0, 2) : LastName);
			}
			if (string.IsNullOrWhiteSpace(Email))
			{
				return null;
			}
			// The part before '@' is split on dots and the first letter of the first two pieces is
			// used: "first.last" gives "fl", "first" alone gives "f".
			string[] array = Email.Split('@')[0].Split('.');
			string arg = ((array.Length != 0) ? ((array[0].Length > 0) ? array[0].Substring(0, 1) : string.Empty) : string.Empty);
			string arg2 = ((array.Length > 1) ? ((array[1].Length > 0) ? array[1].Substring(0, 1) : string.Empty) : string.Empty);
			return $"{arg}{arg2}";
		}

		public string GetUserFullName()
		{
			if (!string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName))
			{
				return FirstName + " " + LastName;
			}
			if (!string.IsNullOrWhiteSpace(FirstName))
			{
				return FirstName;
			}
			if (!string.IsNullOrWhiteSpace(LastName))
			{
				return LastName;
			}
			if (!string.IsNullOrEmpty(Email))
			{
				return Email.Split('@')[0];
			}
			return null;
		}
	}
}
