using System.Collections.Generic;
using System.Runtime.Serialization;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.OCR
{
    /// <summary>
    /// What an engine read: the text, and, when words were asked for, the words and characters
    /// with their boxes.
    /// </summary>
    [DataContract]
    public class OCROutput
    {
        [DataMember] public string Text { get; set; }
        [DataMember] public ICollection<TextInfo> Words { get; set; }
        [DataMember] public ICollection<VisionCharacter> Characters { get; set; }
        [DataMember] public float Confidence { get; set; }
        /// <summary>The words under the name that older callers use.</summary>
        [IgnoreDataMember] public ICollection<TextInfo> TextInfo => Words;

        public OCROutput()
            : this(string.Empty)
        {
        }

        public OCROutput(string text)
        {
            Text = text;
        }

        public OCROutput(string text, ICollection<TextInfo> words, ICollection<VisionCharacter> characters, float confidence)
        {
            Text = text;
            Words = words;
            Characters = characters;
            Confidence = confidence;
        }
    }
}
