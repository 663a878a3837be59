/*
 * Defines the XmlSerializer shape of a regex template list: a TemplatesCollection root with a
 * Templates array of Template elements, each holding a name resource key, sample matches,
 * non-matches and a pattern. TemplateName and TemplateIndex are skipped by XML and stay at their
 * defaults until set in code.
 */
using System;
using System.Xml.Serialization;

namespace UiPath.Core.Activities.Design.ViewModels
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
