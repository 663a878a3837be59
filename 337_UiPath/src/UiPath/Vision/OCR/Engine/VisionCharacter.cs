using System.Drawing;
using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// One recognized character with its box and the index of the word it belongs to.
    /// </summary>
    [DataContract]
    public class VisionCharacter
    {
        [DataMember] public char Character { get; set; }
        [DataMember] public RectangleF Box { get; set; }
        [DataMember] public int Confidence { get; set; }
        [DataMember] public int WordIndex { get; set; }
        [DataMember] public OCRRotation Rotation { get; set; }
        [DataMember] public int FontSize { get; set; }
        [DataMember] public string FontFamily { get; set; }

        public VisionCharacter()
        {
        }

        public VisionCharacter(char character, RectangleF box, int confidence = 0, int wordIndex = 0)
        {
            Character = character;
            Box = box;
            Confidence = confidence;
            WordIndex = wordIndex;
        }
    }
}
