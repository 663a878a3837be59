/*
 * XML shape of a template list: a TemplatesCollection root with a Templates element holding
 * Template items, each with a name resource key, sample matching and non-matching text, and the
 * pattern. TemplateName and TemplateIndex are excluded from XML, so after deserializing they keep
 * their defaults (null and 0) until code sets them.
 */
using System;
using static UiPath.Activities.System.Properties.UiPath_System_Activities;
using System.Xml.Serialization;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    [Serializable]
    [XmlRoot("TemplatesCollection")]
    public class RegExTemplateCollection
    {
        [XmlArray("Templates")]
        [XmlArrayItem("Template", typeof(RegExTemplate))]
        public RegExTemplate[] TemplateCollection { get; set; }
    }

    [Serializable]
    public class RegExTemplate
    {
        [XmlElement("NameResourceKey")]
        public string TemplateNameResourceKey { get; set; }

        [XmlElement("Matches")]
        public string TemplateMatches { get; set; }

        [XmlElement("NonMatches")]
        public string TemplateNonMatches { get; set; }

        [XmlElement("RegEx")]
        public string TemplateRegEx { get; set; }

        [XmlIgnore]
        public string TemplateName { get; set; }

        [XmlIgnore]
        public int TemplateIndex { get; set; }
    }
}
