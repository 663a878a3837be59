/*
 * Represents one term of a keyword vector with its score, a confirmation count and a last-updated
 * time. Only the term, score and time are serialized. Equality and hashing use the term alone,
 * ignoring case, so set operations such as Except treat a rescored term as the same entry.
 * ComputeScore maps a confirmation count against the batch maximum onto a score between 0 and 1.
 */
using System;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordVectorLearning
{
    internal class TermWithScore
    {
        private const double NoScore = -1;
        private const double ConfirmedOnceScore = 0.2449;

        public double Score { get; }
        public string Term { get; }

        [JsonIgnore]
        public int NumberOfTimesConfirmed { get; }

        public DateTime LastUpdated { get; }

        public TermWithScore(string term, int numberOfTimesConfirmed, DateTime lastUpdated) :
            this(term, numberOfTimesConfirmed, NoScore, lastUpdated)
        {
        }

        [JsonConstructor]
        public TermWithScore(string term, double score, DateTime lastUpdated) : this(term, 0, score, lastUpdated)
        {
        }

        public TermWithScore(string term, int numberOfTimesConfirmed, double score, DateTime lastUpdated)
        {
            Check.NotEmpty(term, nameof(term));

            Check.Positive(numberOfTimesConfirmed, $"{nameof(numberOfTimesConfirmed)} cannot be negative");
            Term = term;
            Score = score;
            NumberOfTimesConfirmed = numberOfTimesConfirmed;
            LastUpdated = lastUpdated;
        }

        /// <summary>
        /// Uses the same mapping as the keyword confidence. For example, count 3 with maximum 9
        /// gives 9 / 9 = 1 and (0.731 - 0.5) * 2 = 0.46. A maximum of 1 returns the fixed constant.
        /// </summary>
        public static double ComputeScore(int numberOfTimesConfirmed, int maximumCountReported)
        {
            Check.Condition(maximumCountReported > 0, $"{nameof(maximumCountReported)} must be positive");
            Check.Condition(numberOfTimesConfirmed > 0, $"{nameof(numberOfTimesConfirmed)} must be positive");
            Check.Condition(numberOfTimesConfirmed <= maximumCountReported, $"{nameof(maximumCountReported)} cannot be smaller than term count");

            if (maximumCountReported == 1)
            {
                return ConfirmedOnceScore;
            }

            var score = Math.Pow(numberOfTimesConfirmed, 2) / maximumCountReported;
            return Math.Round((1 / (1 + Math.Exp(-score)) - 0.5) * 2, 2);
        }

        public override bool Equals(object obj)
        {
            return obj is TermWithScore keyword && string.Equals(keyword.Term, Term, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Invariant lower-casing keeps the hash in step with the case-insensitive Equals.
            return Term.ToLowerInvariant().GetHashCode();
        }
    }
}
