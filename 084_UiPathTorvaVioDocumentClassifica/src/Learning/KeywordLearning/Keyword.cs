/*
 * Models a learned keyword, which is a sequence of one or more non-blank strings with a count of
 * human confirmations and a last-updated time. Confidence is not serialized. Keywords read from
 * JSON or made with the two-argument constructor start at -1. UpdateConfidence returns a new copy
 * whose confidence is computed from the confirmation count against the largest count in the batch.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning
{
    internal class Keyword
    {
        private const double NoConfidence = -1;
        private const double ConfirmedOnceConfidence = 0.2449;

        [JsonIgnore]
        public double Confidence { get; }
        public ImmutableArray<string> Values { get; }
        public int NumberOfTimesConfirmed { get; }

        public DateTime LastUpdated { get; }

        [JsonConstructor]
        public Keyword(ImmutableArray<string> values, int numberOfTimesConfirmed, DateTime lastUpdated) :
            this(values, numberOfTimesConfirmed, NoConfidence, lastUpdated)
        {
        }

        public Keyword(ImmutableArray<string> values, int numberOfTimesConfirmed) :
            this(values, numberOfTimesConfirmed, NoConfidence, DateTime.Now)
        {
        }

        public Keyword(ImmutableArray<string> values, int numberOfTimesConfirmed, double confidence, DateTime lastUpdated)
        {
            // Default (uninitialized) and empty arrays are both rejected, as is any null, empty or
            // whitespace-only value.
            if (values.IsDefaultOrEmpty || values.Any(string.IsNullOrWhiteSpace))
            {
                throw new ArgumentException($"{nameof(values)} must not be empty and must not contain empty keywords");
            }

            Values = values;
            Confidence = confidence;
            NumberOfTimesConfirmed = numberOfTimesConfirmed;
            LastUpdated = lastUpdated;
        }

        public Keyword UpdateConfidence(int maximumCountReported)
        {
            Check.Condition(maximumCountReported > 0, $"{nameof(maximumCountReported)} must be positive");
            Check.Condition(NumberOfTimesConfirmed <= maximumCountReported, $"{nameof(maximumCountReported)} cannot be smaller than keyword count");

            // logistic transformation: f(x) = 1/(1 + e^(-x)) to map the numberOfTimesConfirmed on (0, 1)
            // maximumCountReported is used to normalize the confidence between the words in a batch
            var computedConfidence = ComputeConfidence(NumberOfTimesConfirmed, maximumCountReported);
            return new Keyword(Values, NumberOfTimesConfirmed, computedConfidence, LastUpdated);
        }

        private static double ComputeConfidence(int numberOfTimesConfirmed, int maximumCountReported)
        {
            // When the batch maximum is 1, no keyword was confirmed more than once, so a fixed
            // constant is returned instead of the formula.
            if (maximumCountReported == 1)
            {
                return ConfirmedOnceConfidence;
            }

            // Math.Pow yields a double, so this is not integer division. Shifting and doubling the
            // logistic output maps a score of 0 to 0 and large scores toward 1. Example: count 2
            // with maximum 4 gives score 1, logistic 0.731, and (0.731 - 0.5) * 2 = 0.46.
            var score = Math.Pow(numberOfTimesConfirmed, 2) / maximumCountReported;
            return Math.Round((1 / (1 + Math.Exp(-score)) - 0.5) * 2, 2);
        }
    }
}
