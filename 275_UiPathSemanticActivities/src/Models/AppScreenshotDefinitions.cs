// ReSharper disable once CheckNamespace

using System.Linq;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Root object holding the array of application definitions.
    /// </summary>
    internal class AppScreenshotDefinitions
    {
        public AppScreenshotDefinition[] Applications { get; set; }
    }

    internal class AppScreenshotDefinition
    {
        public string Name { get; set; }
        public string App { get; set; }

        public AppScreenshotAttribute[] Attributes { get; set; }
        public string[] Selectors { get; set; }

        /// <summary>
        /// Aggregate is seeded with an empty string, so the joined attributes start with a comma.
        /// For example, two attributes print as "Attributes=, Name=a, Value=1, Name=b, Value=2".
        /// Null Attributes prints nothing after "Attributes=".
        /// </summary>
        public override string ToString()
            => $"Name={Name}, App={App}, Attributes={Attributes?.Select(a=> a.ToString()).Aggregate(string.Empty, static (s1, s2)=> s1 + ", " + s2)}";
    }

    internal class AppScreenshotAttribute
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString() =>  $"Name={Name}, Value={Value}";
    }
}
