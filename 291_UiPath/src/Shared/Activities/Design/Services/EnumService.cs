using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using UiPath.Shared.Activities.Design.Extensions;
using UiPath.Shared.Activities.Design.Services.Interfaces;

namespace UiPath.Shared.Activities.Design.Services
{
	internal class EnumService : IEnumService
	{
		public string GetExpressionTextFromLiteral(Type enumType, object literal)
		{
			try
			{
				if (literal == null) return null;
				// Example: for enum Mode with member Fast = 1, a literal 1 gives "Mode.Fast". A
				// literal that is no enum and cannot be unboxed to int is traced and gives null.
				return $"{enumType.Name}.{Enum.GetName(enumType, literal is Enum ? Convert.ToInt32(literal) : (int)literal)}";
			}
			catch (Exception ex)
			{
				Trace.TraceWarning(ex.ToString());
				return null;
			}
		}

		public int? ParseExpression(Type enumType, string expressionText)
		{
			if (string.IsNullOrWhiteSpace(expressionText)) return null;
			var enumValuesPattern = $"({string.Join("|", Enum.GetNames(enumType))})";
			// The pattern is unanchored and case-insensitive, so the type and member only need to
			// appear somewhere in the text before TryParseEnum gets it.
			var regex = new Regex($@"{enumType.Name}\.{enumValuesPattern}", RegexOptions.IgnoreCase);
			if (regex.IsMatch(expressionText.Trim())
			    && enumType.TryParseEnum(expressionText.Trim(), out var value))
			{
				return Convert.ToInt32(value);
			}
			return null;
		}
	}
}
