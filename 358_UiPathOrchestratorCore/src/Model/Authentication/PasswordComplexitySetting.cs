using Newtonsoft.Json;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    public class PasswordComplexityRegex
    {
        public string HasDigitRegex { get; set; }
        public string HasLowercaseRegex { get; set; }
        public string HasSpecialCharacterRegex { get; set; }
        public string HasUppercaseRegex { get; set; }
        public string LengthRegex { get; set; }
        public string Regex { get; set; }
    }

    /// <summary>
    /// The password rules kept in the Auth.Password.PasswordComplexity setting as JSON. They can be
    /// turned into a lookahead regex.
    /// </summary>
    public class PasswordComplexitySetting
    {
        private const string HasLowercaseRegex = "(?=.*[a-z])";
        private const string HasUppercaseRegex = "(?=.*[A-Z])";
        private const string HasDigitRegex = @"(?=.*\d)";
        private const string HasSpecialCharacterRegex = @"(?=.*[^a-zA-Z\d])";

        /// <summary>
        /// A new object is made on each read, so changing what it returns does not touch later
        /// defaults.
        /// </summary>
        public static PasswordComplexitySetting Default =>
            new PasswordComplexitySetting
            {
                HasDigit = true,
                HasLowercase = true,
                Length = 8
            };

        public bool HasDigit { get; set; }
        public bool HasLowercase { get; set; }
        public bool HasSpecialCharacter { get; set; }
        public bool HasUppercase { get; set; }
        public int? Length { get; set; }

        /// <summary>
        /// This is computed each time and is serialized together with the flags.
        /// </summary>
        public PasswordComplexityRegex RegexComplexity => ToRegex();

        public PasswordComplexityRegex ToRegex()
        {
            var result = new PasswordComplexityRegex
            {
                HasLowercaseRegex = HasLowercaseRegex,
                HasDigitRegex = HasDigitRegex,
                HasSpecialCharacterRegex = HasSpecialCharacterRegex,
                HasUppercaseRegex = HasUppercaseRegex
            };

            // Each lookahead is put in front of ".", so the order of the checks below only changes
            // the order of the lookaheads. For example, Default gives (?=.*\d)(?=.*[a-z]).{8,}
            var regexBuilder = ".";
            // A null or 0 Length adds no length rule, and the pattern then needs just one
            // character.
            if (Length != null && Length != 0)
            {
                var lengthRegex = "{" + $"{Length}" + ",}";
                regexBuilder += lengthRegex;
                result.LengthRegex = lengthRegex;
            }

            if (HasLowercase)
                regexBuilder = HasLowercaseRegex + regexBuilder;

            if (HasUppercase)
                regexBuilder = HasUppercaseRegex + regexBuilder;

            if (HasDigit)
                regexBuilder = HasDigitRegex + regexBuilder;

            if (HasSpecialCharacter)
                regexBuilder = HasSpecialCharacterRegex + regexBuilder;

            result.Regex = regexBuilder;

            return result;
        }

        /// <summary>
        /// Reads the rules back from the pattern that ToRegex writes: each lookahead found turns its
        /// rule on, and a {n,} quantifier gives the length.
        /// </summary>
        public static PasswordComplexitySetting FromRegex(string regex)
        {
            var setting = new PasswordComplexitySetting
            {
                HasLowercase = regex.Contains(HasLowercaseRegex),
                HasUppercase = regex.Contains(HasUppercaseRegex),
                HasDigit = regex.Contains(HasDigitRegex),
                HasSpecialCharacter = regex.Contains(HasSpecialCharacterRegex),
            };

            var length = System.Text.RegularExpressions.Regex.Match(regex, @"\{(\d+),\}");
            if (length.Success)
            {
                setting.Length = int.Parse(length.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            return setting;
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
