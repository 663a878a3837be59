namespace UiPath.DatabaseMask {
    /// <summary>
    /// Custom String Dynamic Mask
    /// </summary>
    internal class CustomStringFunction : IMaskFunction {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prefix">The number of characters to expose from the beginning of the string</param>
        /// <param name="padding">The string to use as mask</param>
        /// <param name="suffix">The number of characters to expose from the end of the string</param>
        public CustomStringFunction(int prefix, string padding, int suffix) {
            Prefix = prefix;
            Padding = padding;
            Suffix = suffix;
        }

        /// <summary>
        /// The number of characters to expose from the beginning of the string
        /// </summary>
        public int Prefix {
            get;
            private set;
        }

        /// <summary>
        /// The string to use as mask
        /// </summary>
        public string Padding {
            get;
            private set;
        }

        /// <summary>
        /// The number of characters to expose from the end of the string
        /// </summary>
        public int Suffix {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string representation of the Mask Function
        /// </summary>
        /// <returns>The string representation of the Mask Function</returns>
        public string GetRepresentation() {
            // The padding is written between double quotes without escaping, so a double quote
            // inside the padding ends up in the output as is.
            return $"partial({Prefix}, \"{Padding}\", {Suffix})";
        }
    }
}
