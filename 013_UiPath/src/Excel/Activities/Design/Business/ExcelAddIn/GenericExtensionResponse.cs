/*
 * Data contracts for the JSON the Office extensions tool writes to standard output: a list of
 * messages and a retry flag. Each message carries its text, id, icon and button names and a
 * translation tag. OfficeExtensionsService parses Icon and Buttons into message-box enums when it
 * shows a message, and the DataMember names map the properties to lowercase JSON keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.Excel.Activities.Design.Business.ExcelAddIn
{
    [DataContract]
    internal class GenericExtensionResponse
    {
        [DataMember(Name = "messages")]
        public IList<GenericExtensionMessage> Messages { get; set; }

        [DataMember(Name = "retry")]
        public bool Retry { get; set; }
    }

    [DataContract]
    internal struct GenericExtensionMessage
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
