/*
 * Data contracts for the JSON printed by Program: a list of messages and a retry flag. The
 * DataMember names fix the lowercase JSON keys, so renaming a property leaves the output
 * unchanged, while changing a Name alters it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.Integration.OfficeExtensions
{
    [DataContract]
    internal class ToolResponse
    {
        [DataMember(Name = "messages")]
        public IList<ToolMessage> Messages { get; set; }

        [DataMember(Name = "retry")]
        public bool Retry { get; set; }
    }

    [DataContract]
    internal class ToolMessage
    {
        [DataMember(Name = "buttons")]
        public string Buttons { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }

        [DataMember(Name = "icon")]
        public string Icon { get; set; }

        [DataMember(Name = "translationtag")]
        public string TranslationTag { get; set; }
    }
}
