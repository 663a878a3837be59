/*
 * Builds a record key from target labels and a source app identifier, normalizing and sorting the
 * labels so the same labels in any order or case give an equal key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Semantic.Activities.Models
{
	internal record UserClassificationKey
	{
		private readonly string _targetKeys;

		private readonly string _sourceAppIdentifier;

		private static readonly char[] s_endingCharsToIgnore = new char[6] { ':', '.', '*', '?', '!', ' ' };

		public string TargetKeys
		{
			get
			{
				return _targetKeys;
			}
			init
			{
				_targetKeys = value;
			}
		}

		public string SourceAppIdentifier
		{
			get
			{
				return _sourceAppIdentifier;
			}
			init
			{
				_sourceAppIdentifier = value;
			}
		}

		public static UserClassificationKey From(IEnumerable<string> keys, string sourceAppIdentifier)
		{
			// Null keys give an empty TargetKeys; otherwise labels are formatted, sorted ordinally
			// ignoring case, and joined with commas.
			UserClassificationKey obj = new UserClassificationKey
			{
				TargetKeys = string.Join(",", keys?.Select(FormatKey).OrderBy((string s) => s, StringComparer.OrdinalIgnoreCase) ?? Enumerable.Empty<string>()),
				SourceAppIdentifier = sourceAppIdentifier
			};
			return obj;
		}

		private static string FormatKey(string input)
		{
			// Commas become underscores so they cannot be mistaken for the join separator.
			string result = input.Replace(',', '_').Trim().ToLowerInvariant();
			// Only labels longer than one character ending in an ignored character change further;
			// "Name:" becomes "name".
			if (result.Length > 1 && s_endingCharsToIgnore.Contains(result[^1]))
			{
				if (result.Any((char ch) => !s_endingCharsToIgnore.Contains(ch)))
				{
					result = result.TrimEnd(s_endingCharsToIgnore).Trim();
				}
				else
				{
					// Labels made only of ignored characters become their sorted distinct set
					// without spaces: "?!" becomes "!?".
					result = new string(result.Where((char ch) => !char.IsWhiteSpace(ch)).Select((char ch) => ch).Distinct()
						.OrderBy((char ch) => ch)
						.ToArray());
				}
			}
			return result;
		}
	}
}
