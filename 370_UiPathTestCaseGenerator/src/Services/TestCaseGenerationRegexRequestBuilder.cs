/*
 * Translates a small regex subset into a Z3 regular expression by recursive descent over the
 * character array, with one index shared by ref. BuildRegexExpr first rejects patterns whose
 * brackets do not balance. BuildRegex then reads atoms (groups, character classes, escaped
 * characters, '.', literals), and BuildEndingRestriction applies any quantifier that follows (*,
 * +, ?, {m,n}). A '|' anywhere in a group makes the group a union of its queued atoms rather than
 * their concatenation.
 */
using Microsoft.Z3;
using System.Collections.Generic;
using System.Text;
using UiPath.TestCaseGenerator.Extensions;
using UiPath.TestCaseGenerator.Interfaces;

namespace UiPath.TestCaseGenerator.Services
{
    internal class TestCaseGenerationRegexRequestBuilder : ITestCaseGenerationRegexRequestBuilder
    {
        private readonly Context _context;
        private readonly ISmtRegexValidatorService _regexValidatorService;

        public TestCaseGenerationRegexRequestBuilder(Context context, ISmtRegexValidatorService regexValidatorService)
        {
            _context = context;
            _regexValidatorService = regexValidatorService;
        }

        public ReExpr BuildRegexExpr(string regex)
        {
            if (!_regexValidatorService.IsValidRegex(regex))
            {
                return null;
            }
            // Starts at 0; the top-level call ends at the end of the array instead of at a ')'.
            var index = 0;
            return BuildRegex(ref index, regex.ToCharArray());
        }

        private ReExpr BuildRegex(ref int index, char[] regexArray)
        {
            var regexQueue = new Queue<ReExpr>();
            var regexOperationType = RegexOperationType.Concat;
            // Stops at the ')' closing the current group; the caller has already consumed the '('.
            while (index < regexArray.Length && regexArray[index] != ')')
            {
                switch (regexArray[index])
                {
                    case '(':
                        index++;
                        // The recursive call returns with index past the ')' and any quantifier on
                        // the group.
                        regexQueue.Enqueue(BuildRegex(ref index, regexArray));
                        break;
                    case '[':
                        regexQueue.Enqueue(BuildCharacterRestriction(ref index, regexArray));
                        break;
                    case '\\':
                        // Skips the backslash and the escaped character, then uses that character
                        // literally, so "\." matches only a dot.
                        index += 2;
                        regexQueue.Enqueue(BuildEndingRestriction(ref index, regexArray, _context.MkToReFromChar(regexArray[index - 1])));
                        break;
                    case '.':
                        index += 1;
                        regexQueue.Enqueue(BuildEndingRestriction(ref index, regexArray, _context.MkReMatchAnyCharacter()));
                        break;
                    case '|':
                        index++;
                        regexOperationType = RegexOperationType.Union;
                        break;
                    default:
                        index++;
                        regexQueue.Enqueue(BuildEndingRestriction(ref index, regexArray, _context.MkToReFromChar(regexArray[index - 1])));
                        break;
                }
            }
            // Consumes the ')', or steps past the end at top level, so a quantifier right after a
            // group applies to the whole group, as in "(ab)+".
            index++;

            if (regexOperationType == RegexOperationType.Union)
            {
                return BuildEndingRestriction(ref index, regexArray, _context.MkUnionFromQueue(regexQueue));
            }

            return BuildEndingRestriction(ref index, regexArray, _context.MkConcatFromQueue(regexQueue));
        }

        private ReExpr BuildCharacterRestriction(ref int index, char[] regexArray)
        {
            var isComplement = false;
            index++;

            // An empty class "[]" produces null.
            if (regexArray[index] == ']')
            {
                return null;
            }

            // A leading '^' complements the whole class.
            if (regexArray[index] == '^')
            {
                isComplement = true;
                index++;
            }

            var regexQueue = new Queue<ReExpr>();
            while (regexArray[index] != ']' && index < regexArray.Length)
            {
                if (regexArray[index] == '\\' && regexArray[index + 1] == '-')
                {
                    regexQueue.Enqueue(_context.MkToReFromChar(regexArray[index + 1]));
                }

                // A '-' between two letters or digits becomes a range. For [a-z] the '-' yields
                // the range a..z, while 'a' and 'z' are not added alone because each sits next to
                // a '-'.
                if (regexArray[index] == '-' && char.IsLetterOrDigit(regexArray[index - 1]) && char.IsLetterOrDigit(regexArray[index + 1]))
                {
                    regexQueue.Enqueue(_context.MkRangeFromChars(regexArray[index - 1], regexArray[index + 1]));
                }
                else if (regexArray[index - 1] != '-' && regexArray[index + 1] != '-')
                {
                    regexQueue.Enqueue(_context.MkToReFromChar(regexArray[index]));
                }
                index++;
            }
            // The class matches any one of its collected pieces.
            var characterRangeRegex = _context.MkUnionFromQueue(regexQueue);

            if (isComplement)
            {
                characterRangeRegex = _context.MkComp(characterRangeRegex);
            }
            // Steps past the ']' before checking for a quantifier.
            index++;
            return BuildEndingRestriction(ref index, regexArray, characterRangeRegex);
        }

        /// <summary>
        /// If the character at index is a quantifier, consumes it and wraps the given expression;
        /// otherwise, or at the end of the array, returns the expression unchanged.
        /// </summary>
        private ReExpr BuildEndingRestriction(ref int index, char[] regexArray, ReExpr characterRangeRegex)
        {
            if (index >= regexArray.Length)
            {
                return characterRangeRegex;
            }
            switch (regexArray[index])
            {
                case '{':
                    index++;
                    var (lowerBound, upperBound) = BuildNumberOfCharactersRestriction(ref index, regexArray);
                    return _context.MkLoop(characterRangeRegex, lowerBound, upperBound);
                case '*':
                    index++;
                    return _context.MkStar(characterRangeRegex);
                case '+':
                    index++;
                    return _context.MkPlus(characterRangeRegex);
                case '?':
                    index++;
                    return _context.MkOption(characterRangeRegex);
            }
            return characterRangeRegex;
        }

        /// <summary>
        /// Parses the body of {m} or {m,n} after the '{', leaving index past the '}'. {3} gives
        /// (3,3) and {2,5} gives (2,5); uint.Parse throws on an empty or non-numeric bound such as
        /// {,5}.
        /// </summary>
        private (uint, uint) BuildNumberOfCharactersRestriction(ref int index, char[] regexArray)
        {
            var builder = new StringBuilder();
            var upperBoundBuilder = new StringBuilder();

            while (regexArray[index] != ',' && regexArray[index] != '}' && index < regexArray.Length)
            {
                builder.Append(regexArray[index]);
                index++;
            }
            if (regexArray[index] == '}')
            {
                // For {m} the lower-bound text is reused, so both bounds are equal.
                upperBoundBuilder = builder;
                index++;
            }
            else
            {
                index++;
                while (regexArray[index] != '}' && index < regexArray.Length)
                {
                    upperBoundBuilder.Append(regexArray[index]);
                    index++;
                }
                index++;
            }
            return (uint.Parse(builder.ToString()), uint.Parse(upperBoundBuilder.ToString()));
        }

        private enum RegexOperationType
        {
            Concat,
            Union
        }
    }
}
