/*
 * Checks that the bracket kinds (, [ and { in a pattern string nest and close in matching pairs,
 * ignoring brackets preceded by a single backslash. IsValidRegex walks the string once with a
 * stack of pending openers. IsEscaped decides whether a character counts, and ArePairBrackets
 * matches each closer against the most recent opener.
 */
using System.Collections;
using UiPath.TestCaseGenerator.Interfaces;

namespace UiPath.TestCaseGenerator.Services
{
    internal class SmtRegexValidatorService : ISmtRegexValidatorService
    {
        public bool IsValidRegex(string regex)
        {
            // Non-generic stack, so pushed chars are boxed and the Peek result has to be cast back
            // to char.
            var stack = new Stack();
            for (int index = 0; index < regex.Length; index++)
            {
                if (IsOpeningParenthesis(regex[index]) && !IsEscaped(index, regex))
                {
                    stack.Push(regex[index]);
                }
                else if (IsClosingParenthesis(regex[index]) && !IsEscaped(index, regex))
                {
                    // A closer with no pending opener, as in "a)", fails at once.
                    if (stack.Count != 0)
                    {
                        var lastStackParenthesis = (char)stack.Peek();
                        // Only the most recent opener may be closed, so "([)]" fails when ')'
                        // meets '['.
                        if (ArePairBrackets(regex[index], lastStackParenthesis))
                        {
                            stack.Pop();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            // Leftover openers, as in "(a", mean a group was never closed.
            if (stack.Count != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A character is escaped when the previous character is a backslash that is not itself
        /// preceded by a backslash. For the text a\( the '(' at index 2 is escaped; for \\( the two
        /// backslashes form a pair, so the '(' is not escaped. At index 1 only the single preceding
        /// character is checked.
        /// </summary>
        private bool IsEscaped(int index, string regexArray)
        {
            if (index > 1)
            {
                if (regexArray[index - 1] == '\\' && regexArray[index - 2] != '\\')
                {
                    return true;
                }
            }
            else if (index > 0 && regexArray[index - 1] == '\\')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Order-insensitive: it accepts the opener in either argument, so the caller can pass
        /// (closer, opener) as IsValidRegex does.
        /// </summary>
        private bool ArePairBrackets(char firstBracket, char secondBracket)
        {
            if (firstBracket == '(' && secondBracket == ')')
            {
                return true;
            }
            if (firstBracket == ')' && secondBracket == '(')
            {
                return true;
            }

            if (firstBracket == '[' && secondBracket == ']')
            {
                return true;
            }
            if (firstBracket == ']' && secondBracket == '[')
            {
                return true;
            }

            if (firstBracket == '{' && secondBracket == '}')
            {
                return true;
            }
            if (firstBracket == '}' && secondBracket == '{')
            {
                return true;
            }
            return false;
        }

        private bool IsOpeningParenthesis(char c)
        {
            switch (c)
            {
                case '(':
                case '[':
                case '{':
                    return true;
            }
            return false;
        }

        private bool IsClosingParenthesis(char c)
        {
            switch (c)
            {
                case ')':
                case ']':
                case '}':
                    return true;
            }
            return false;
        }
    }
}
