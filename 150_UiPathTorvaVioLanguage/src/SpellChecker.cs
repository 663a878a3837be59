/*
 * Checks spelling of English words against a word list loaded once into a hash set. Text in any
 * other language is always reported as correct.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Language
{
    internal class SpellChecker : ISpellChecker
    {
        private const string WordListFolderPath = @"Dependencies\Word List\";
        private const string WordListFileName = "words_alpha.txt";
        private readonly HashSet<string> _knownWords;

        public SpellChecker()
        {
            // Loads the word list file into the _knownWords, one word per line.
            var wordList = Path.Combine(AssemblyFolderFinder.BuildPath(WordListFolderPath), WordListFileName);
            // The set uses the default case-sensitive comparer, and duplicate lines collapse into
            // one entry.
            _knownWords = new HashSet<string>(System.IO.File.ReadLines(wordList, Encoding.UTF8));
        }

        public bool IsSpelledCorrectly(string word, string language)
        {
            // Any language other than "eng", including null or "und", is treated as correct.
            if (language != SpellCheck.DefaultLanguage)
                return true;

            // Only the lowercase form is looked up, so only lowercase list entries can ever match.
            var loweredWord = word.ToLowerInvariant();
            if (_knownWords.Contains(loweredWord))
                return true;

            // try to remove punctuation and then check
            var lessPunctuation = Regex.Replace(loweredWord, @"\p{P}*", string.Empty);
            // The pattern deletes every Unicode punctuation character anywhere in the word. For
            // example, "don't." becomes "dont", which then matches only if that form is in the
            // list.
            return _knownWords.Contains(lessPunctuation);
        }
    }
}
