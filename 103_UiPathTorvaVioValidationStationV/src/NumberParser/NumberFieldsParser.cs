/*
 * Turns text holding a number into a NumberValue; the text may carry currency or percent markers,
 * brackets or number words. Parse rejects blank or multi-symbol input, strips outer brackets,
 * notes a leading minus and lowercases the rest. ParseEligibleValue then flags and removes
 * currency and percent markers. It tries four parsers in order, taking the first success:
 * InvariantNumberParser, NaturalLanguageNumberParser, word-by-word combination, and separator
 * guessing. Culture-aware steps use the culture that the language code maps to in the culture data
 * table.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser
{
    internal static class NumberFieldsParser
    {
        /// <summary>
        /// Separates runs of digits from runs of letters, so "5million" yields "5" and "million".
        /// </summary>
        private static readonly Regex s_digitsOrLettersRegex = new Regex(@"[0-9]+|\p{L}+", RegexOptions.Compiled);
        /// <summary>
        /// Replaces sign, percent and bracket characters, and the standalone connecting words
        /// listed, with spaces before the input is split into words.
        /// </summary>
        private static readonly Regex s_replacementRegex = new Regex(@"(?:[-+%(){}\[\]]|\band\b|\ba\b|\by\b|\bи\b|\be\b|\boch\b|\bși\b)", RegexOptions.Compiled);
        private static readonly Regex s_spaceRegex = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>
        /// Built once, when the type is initialized.
        /// </summary>
        private static readonly Regex s_currencyRegex = BuildWordCurrencyRegex();
        /// <summary>
        /// A trailing "cr" or "dr" is stripped, but only when the value is not a percentage.
        /// </summary>
        private static readonly Regex s_numberSuffixRegex = new Regex("(cr|dr)$", RegexOptions.Compiled);
        /// <summary>
        /// Maps a language code to the culture name used for culture-aware parsing.
        /// ToImmutableDictionary throws on a repeated language code, which would fail this type's
        /// initialization.
        /// </summary>
        private static readonly ImmutableDictionary<string, string> s_supportedCultures =
            CultureDataProvider.GetCultureData().ToImmutableDictionary(k => k.LanguageCode, v => v.CultureCode);

        /// <summary>
        /// Always returns exactly one DerivedValue named "Value". Unparsable input yields an empty
        /// string value rather than no entry.
        /// </summary>
        public static ImmutableArray<DerivedValue> ParseDerivedFields(string value, string language = null)
        {
            var parsedValue = Parse(value, language);
            return ImmutableArray.Create(new DerivedValue("Value", parsedValue.ToDerivedValue()));
        }

        internal static NumberValue Parse(string value, string language = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return NumberValue.NotANumber;
            }

            // char.IsSymbol covers currency and math symbols but not '%' or '-', so "$5" passes
            // while "$5€" returns NotANumber.
            if (value.Count(IsSymbol) > 1)
            {
                return NumberValue.NotANumber;
            }

            // Only outer brackets are trimmed. A bracketed value such as "(42)" is not made
            // negative; the sign comes only from a '-' left at the start after trimming.
            var valueWithoutLeadingAndTrailingParentheses =
                value.Trim('(', ')', '[', ']', '{', '}');
            var valueStartWithSign = valueWithoutLeadingAndTrailingParentheses.StartsWith("-", System.StringComparison.Ordinal);
            // Lowercasing lets the lowercase currency codes and the percent words match.
            var parsedValue = ParseEligibleValue(valueWithoutLeadingAndTrailingParentheses.ToLowerInvariant(), language);

            // -Abs keeps a negative result negative instead of flipping it back, so "-5" gives -5
            // whether or not the inner parser already kept the sign. NaN stays NaN.
            return valueStartWithSign
                ? new NumberValue(-System.Math.Abs(parsedValue.Value), parsedValue.IsPercent, parsedValue.IsCurrency)
                : parsedValue;
        }

        private static NumberValue ParseEligibleValue(string value, string language)
        {
            // The pattern has no word boundaries, so a currency code anywhere inside the text
            // matches; only the first match is removed later.
            Match currencyMatch = s_currencyRegex.Match(value);
            var isCurrency = currencyMatch.Success;
            var isPercent = value.Contains('%') || value.Contains("percent") || value.Contains("per cent");
            var cleanValue = CleanValue(value, currencyMatch, isPercent);

            // Every parser receives the same cleaned string, and the currency and percent flags
            // are kept whichever parser succeeds.
            if (InvariantNumberParser.TryParse(cleanValue, out var result))
            {
                return new NumberValue(result, isPercent, isCurrency);
            }

            if (NaturalLanguageNumberParser.TryParse(cleanValue, language, out result))
            {
                return new NumberValue(result, isPercent, isCurrency);
            }

            if (TryParseSplittedWords(cleanValue, language, out result))
            {
                return new NumberValue(result, isPercent, isCurrency);
            }

            if (TryDetectingSeparators(cleanValue, out result))
            {
                return new NumberValue(result, isPercent, isCurrency);
            }

            return NumberValue.NotANumber;
        }

        /// <summary>
        /// Detect, in a valid input string, the last decimal possible separator and use it as a decimal separator.
        /// i.e. "1,222.2" if the standard parsing fails, it will detect that the '.' is a possible decimal separator,
        /// but that we have also a ',' symbol, and it will use the '.' as a decimal separator, stripping the ','.
        /// </summary>
        private static bool TryDetectingSeparators(string cleanValue, out double result)
        {
            var stats = new CharStats(cleanValue);
            if (stats.NumOfPossibleDecimalSeparators > 1)
            {
                char lastSeparator = stats.LastDecimalSeparator;
                // The last candidate separator must occur exactly once. If CharStats treats '.'
                // and ',' as candidates, "1.222,5" splits on ',' into "1.222" and "5", strips to
                // "1222" and "5", and parses as 1222.5.
                if (cleanValue.Count(c => c == lastSeparator) == 1)
                {
                    var splitArr = cleanValue.Split(lastSeparator);
                    var integerPart = StripSeparators(splitArr[0]);
                    var decimalPart = StripSeparators(splitArr[1]);
                    var newString = integerPart + "." + decimalPart; // replace with dot, known separator
                    return double.TryParse(newString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
                }
            }

            result = 0;
            return false;
        }

        /// <summary>
        /// Removes every character that CharStats accepts as a possible decimal separator,
        /// including those acting as thousands separators.
        /// </summary>
        private static string StripSeparators(string input)
        {
            return new string(input.Where(c => !CharStats.CanBeADecimalSeparator(c)).ToArray());
        }

        /// <summary>
        /// Splits the value into words and tries each one as a culture number, then as a number
        /// word, and combines the results. Any word that fails makes the whole attempt fail with
        /// NaN, and a single word returns its own value.
        /// </summary>
        private static bool TryParseSplittedWords(string value, string language, out double result)
        {
            var splitInput = SplitInput(value);
            splitInput = DivideComposedNumbers(splitInput);
            splitInput = ConcatenateSpacedNumbers(splitInput, language);
            // Exactly two words, a numeral followed by a letters-only word, are multiplied
            // together: "5 million" gives 1 × 5 × the word's value. Total therefore starts at 1 in
            // this case.
            var hasSinglePowerOverTen = splitInput.Length == 2
                                        && splitInput[0].Any(char.IsDigit)
                                        && splitInput[1].All(char.IsLetter);
            double previous = 0;
            var total = hasSinglePowerOverTen ? 1 : 0.0;
            foreach (var currentWord in splitInput)
            {
                if (TryParseCurrentWord(currentWord, language, out var number))
                {
                    if (splitInput.Length == 1)
                    {
                        result = number;
                        return true;
                    }

                    if (hasSinglePowerOverTen)
                    {
                        total *= number;
                        continue;
                    }

                    // Values of 1000 or more close a group: the pending group (or 1) is multiplied
                    // by the value and added to the total. Values from 100 to 999 multiply the
                    // pending group, and smaller values add to it. Words parsing to 2, 100, 30, 4,
                    // 1000, 5 move the group through 2, 200, 230, 234, then the total becomes
                    // 234000, and the final 5 gives 234005.
                    if (number >= 1000)
                    {
                        total += (previous == 0 ? 1 : previous) * number;
                        previous = 0;
                    }
                    else if (number >= 100)
                    {
                        previous = previous == 0 ? 1 * number : previous * number;
                    }
                    else
                    {
                        previous += number;
                    }
                }
                else
                {
                    result = double.NaN;
                    return false;
                }
            }

            result = total + previous;
            return true;
        }

        private static string CleanValue(string value,  Match currencyMatch, bool isPercent)
        {
            // Only the first currency match is removed, by its position.
            string termsWithoutCurrency = currencyMatch.Success ? value.Remove(currencyMatch.Index, currencyMatch.Length) : value;
            if (isPercent)
            {
                return termsWithoutCurrency
                    .Replace("%", string.Empty)
                    .Replace("percent", string.Empty)
                    .Replace("per cent", string.Empty);
            }

            // Suffix stripping is skipped for percentages.
            return CleanSuffixes(termsWithoutCurrency);
        }

        private static string CleanSuffixes(string value)
        {
            return s_numberSuffixRegex.Replace(value, string.Empty);
        }

        /// <summary>
        /// Joins, as alternatives, the ISO currency codes (such as "usd") of every specific
        /// culture, lowercased, plus \p{Sc} for any Unicode currency symbol. Codes shared by
        /// several cultures just repeat as alternatives.
        /// </summary>
        internal static Regex BuildWordCurrencyRegex()
        {
            return new Regex(
                UiPath.TorvaVio.Utils.StringUtils.Join(
                    CultureInfo.GetCultures(CultureTypes.AllCultures)
                    .Where(culture => culture.Name.Length > 0 && !culture.IsNeutralCulture)
                    .Select(culture => new RegionInfo(culture.Name))
                    .Select(s => s.ISOCurrencySymbol), "|")
                .ToLowerInvariant()
                + @"|\p{Sc}", RegexOptions.Compiled);
        }

        /// <summary>
        /// Only purely alphanumeric words are split into digit and letter runs. Words holding other
        /// characters, such as "1,000", pass through unchanged.
        /// </summary>
        private static ImmutableArray<string> DivideComposedNumbers(ImmutableArray<string> splitWords)
        {
            var builder = ImmutableArray.CreateBuilder<string>();
            foreach (var part in splitWords)
            {
                if (part.All(char.IsLetterOrDigit))
                {
                    var result = s_digitsOrLettersRegex.Matches(part).Cast<Match>().Select(match => match.Value);
                    builder.AddRange(result);
                }
                else
                {
                    builder.Add(part);
                }
            }

            return builder.ToImmutable();
        }

        /// <summary>
        /// If every word parses on its own with the culture, the words are joined without spaces.
        /// So "1 000 000" becomes "1000000" and is parsed as one number.
        /// </summary>
        private static ImmutableArray<string> ConcatenateSpacedNumbers(ImmutableArray<string> splitWords, string language)
        {
            return AreSpacedNumbers(splitWords, language) ? ImmutableArray.Create<string>(string.Concat(splitWords)) : splitWords;
        }

        private static bool AreSpacedNumbers(ImmutableArray<string> splitWords, string language)
        {
            return splitWords.All((string x) => TryParseBasedOnCulture(x, language, out _));
        }

        private static bool TryParseCurrentWord(string currentWord, string language, out double number)
        {
            if (TryParseBasedOnCulture(currentWord, language, out number))
            {
                return true;
            }

            return NaturalLanguageNumberParser.TryParse(currentWord, language, out number);
        }

        /// <summary>
        /// NumberStyles.Any accepts signs, thousands separators, currency symbols, parentheses and
        /// exponents as the culture defines them.
        /// </summary>
        private static bool TryParseBasedOnCulture(string word, string language, out double number)
        {
            var cultureInfo = GetCultureInfo(language);
            return double.TryParse(word, NumberStyles.Any, provider: cultureInfo, out number);
        }

        /// <summary>
        /// A null or unknown language falls back to InvariantCulture. A new culture object is
        /// created on each call.
        /// </summary>
        private static CultureInfo GetCultureInfo(string language)
        {
            if (language != null && s_supportedCultures.TryGetValue(language, out var cultureCode))
            {
                return CultureInfo.CreateSpecificCulture(cultureCode);
            }

            return CultureInfo.InvariantCulture;
        }

        private static ImmutableArray<string> SplitInput(string numberString)
        {
            var result = s_replacementRegex.Replace(numberString, " ");
            return ImmutableArray.Create(s_spaceRegex.Split(result));
        }

        /// <summary>
        /// '+' counts as a math symbol for char.IsSymbol, so it is excluded here to keep a plus
        /// sign from counting toward the one-symbol limit.
        /// </summary>
        private static bool IsSymbol(char c)
        {
            return char.IsSymbol(c) && c != '+';
        }
    }
}
