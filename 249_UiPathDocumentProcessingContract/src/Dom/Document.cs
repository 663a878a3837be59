using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.DocumentProcessing.Contracts.Dom
{
    /// <summary>
    /// The document object model of a digitized document: pages, their sections, word groups and words.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// The JSON form in which it is stored and handed between processes.
        /// </summary>
        public string Serialize() => JsonConvert.SerializeObject(this);

        public static Document Deserialize(string json) => JsonConvert.DeserializeObject<Document>(json);

        public string DocumentId { get; set; }
        public string ContentType { get; set; }
        public int Length { get; set; }
        public Page[] Pages { get; set; }
        public List<Metadata> DocumentMetadata { get; set; }
    }

    public class Page
    {
        public int PageIndex { get; set; }
        public Box Size { get; set; }
        public PageSection[] Sections { get; set; }
        public ProcessingSource ProcessingSource { get; set; }
        public int TextLength { get; set; }
        public int IndexInText { get; set; }
        public float SkewAngle { get; set; }
        public List<Metadata> PageMetadata { get; set; }
    }

    public class PageSection
    {
        public WordGroup[] WordGroups { get; set; }
        public SectionType Type { get; set; }
        public string Language { get; set; }
        public int Length { get; set; }
        public int IndexInText { get; set; }
        public Rotation Rotation { get; set; }
        public float SkewAngle { get; set; }
    }

    public class WordGroup
    {
        public Word[] Words { get; set; }
        public WordGroupType Type { get; set; }
        public int Length { get; set; }
        public int IndexInText { get; set; }
    }

    public class Word
    {
        public Box Box { get; set; }
        public Polygon Polygon { get; set; }
        public string Text { get; set; }
        public int IndexInText { get; set; }
        public float OcrConfidence { get; set; }
        public int VisualLineNumber { get; set; }
        public TextType TextType { get; set; }
    }
}
