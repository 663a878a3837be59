/*
 * Validates an email field in two regex steps: the part after the first '@' is converted to its
 * ASCII form, then the result must have one '@', no whitespace and a dot inside the domain part.
 * One shared instance serves every rule.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.BusinessRules.Data;

namespace UiPath.TorvaVio.BusinessRules.Rules
{
    public class EmailRuleExecutor : IRuleExecutor
    {
        public static readonly EmailRuleExecutor Instance = new EmailRuleExecutor();

        /// <summary>
        /// Group 1 is the first '@' and group 2 is everything after it, so DomainMapper rewrites
        /// only the domain.
        /// </summary>
        private static Regex NormalizeRegex = new Regex(@"(@)(.+)$", RegexOptions.Compiled);

        private static Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public bool Execute(IFieldContext context)
        {
            if (!context.FieldValue.HasValue(out var value))
            {
                return false;
            }

            return IsValidEmail(value);
        }

        private static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            // IdnMapping.GetAscii throws ArgumentException for an invalid domain name; the
            // exception passes out through Replace and marks the value invalid.
            try
            {
                // Normalize the domain
                email = NormalizeRegex.Replace(email, DomainMapper);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            try
            {
                return EmailRegex.IsMatch(email);
            }
            catch (RegexMatchTimeoutException)
            {
                return false;
            }
        }

        private static string DomainMapper(Match match)
        {
            var idn = new IdnMapping();
            // Use IdnMapping class to convert Unicode domain names
            var ascii = idn.GetAscii(match.Groups[2].Value);

            return match.Groups[1].Value + ascii;
        }
    }
}
