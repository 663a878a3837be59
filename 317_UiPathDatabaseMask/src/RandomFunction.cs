namespace UiPath.DatabaseMask {
    /// <summary>
    /// Random Dynamic Mask
    /// </summary>
    internal class RandomFunction : IMaskFunction {
        public RandomFunction(int startRange, int endRange) {
            StartRange = startRange;
            EndRange = endRange;
        }

        /// <summary>
        /// Start of the random range
        /// </summary>
        public int StartRange {
            get;
            private set;
        }

        /// <summary>
        /// End of the random range
        /// </summary>
        public int EndRange {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string representation of the Mask Function
        /// </summary>
        /// <returns>The string representation of the Mask Function</returns>
        public string GetRepresentation() {
            // For example a range from 1 to 100 is written as random(1, 100).
            return $"random({StartRange}, {EndRange})";
        }
    }
}
