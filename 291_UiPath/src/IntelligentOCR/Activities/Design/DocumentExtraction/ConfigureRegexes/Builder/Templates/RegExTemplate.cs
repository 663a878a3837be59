/*
 * XML shapes for regex templates: a TemplatesCollection root holds a Templates array of Template
 * elements. Each element carries a name resource key, sample matching and non-matching text, and
 * the pattern.
 */
using System;
using System.Xml.Serialization;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.Templates
{
    [Serializable]
    [XmlRoot("TemplatesCollection")]
    public class RegExTemplateCollection
    {
        [XmlArray("Templates"), XmlArrayItem("Template", typeof(RegExTemplate))]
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

        /// <summary>
        /// TemplateName and TemplateIndex are ignored by XmlSerializer, so they are neither read
        /// from the XML nor written to it.
        /// </summary>
        [XmlIgnore]
        public string TemplateName { get; set; }

        [XmlIgnore]
        public int TemplateIndex { get; set; }
    }
}
