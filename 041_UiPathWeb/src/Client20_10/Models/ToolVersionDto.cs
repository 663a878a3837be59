/*
 * Holds the components of a tool version: major, minor, build, revision, and separate major and
 * minor revision parts, each a nullable int. The values can be set only through the constructor or
 * by Newtonsoft.Json during deserialization, so an instance cannot be changed afterwards through
 * its public API.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

        public partial class ToolVersionDto
        {
            /// <summary>
            /// Initializes a new instance of the ToolVersionDto class.
            /// </summary>
            public ToolVersionDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the ToolVersionDto class.
            /// </summary>
            public ToolVersionDto(int? minor = default(int?), int? majorRevision = default(int?), int? major = default(int?), int? build = default(int?), int? minorRevision = default(int?), int? revision = default(int?))
            {
                // The parameter order does not follow the usual version order. For example, new
                // ToolVersionDto(1, 2, 3) sets Minor to 1, MajorRevision to 2 and Major to 3, so
                // positional callers must follow the signature or use named arguments.
                Minor = minor;
                MajorRevision = majorRevision;
                Major = major;
                Build = build;
                MinorRevision = minorRevision;
                Revision = revision;
            }

            /// <summary>
            /// Every setter in this class is private. JsonProperty still lets Newtonsoft.Json fill
            /// these values from a response, but other code cannot change them.
            /// </summary>
            [JsonProperty(PropertyName = "minor")]
            public int? Minor { get; private set; }

            [JsonProperty(PropertyName = "majorRevision")]
            public int? MajorRevision { get; private set; }

            [JsonProperty(PropertyName = "major")]
            public int? Major { get; private set; }

            [JsonProperty(PropertyName = "build")]
            public int? Build { get; private set; }

            [JsonProperty(PropertyName = "minorRevision")]
            public int? MinorRevision { get; private set; }

            [JsonProperty(PropertyName = "revision")]
            public int? Revision { get; private set; }
        }
}
