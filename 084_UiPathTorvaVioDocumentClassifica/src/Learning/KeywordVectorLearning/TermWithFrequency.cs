/*
 * Pairs a tokenized word with a mutable occurrence count that IncrementNumberOfOccurrences raises
 * by one, so every holder of the same instance sees each increment.
 */
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal class TermWithFrequency
    {
        public readonly TokenizedWord TokenizedWord;
        public int NumberOfOccurrences { get; private set; }

        public TermWithFrequency(TokenizedWord tokenizedWord, int numberOfOccurrences)
        {
            TokenizedWord = tokenizedWord;
            NumberOfOccurrences = numberOfOccurrences;
        }


        public void IncrementNumberOfOccurrences()
        {
            NumberOfOccurrences++;
        }
    }
}
