// Stand-in for the retired vision service client library: the OCR result shapes.
namespace Microsoft.ProjectOxford.Vision.Contract
{
    public class OcrResults
    {
        public string Language { get; set; }
        /// <summary>Angle of the text in radians.</summary>
        public double? TextAngle { get; set; }
        /// <summary>Where the top of the text faces: Up, Down, Left or Right.</summary>
        public string Orientation { get; set; }
        public Region[] Regions { get; set; }
    }

    public class Region
    {
        public Rect Rectangle { get; set; }
        public Line[] Lines { get; set; }
    }

    public class Line
    {
        public Rect Rectangle { get; set; }
        public Word[] Words { get; set; }
    }

    public class Word
    {
        public Rect Rectangle { get; set; }
        public string Text { get; set; }
    }

    public class Rect
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>Reads the service's "left,top,width,height" form.</summary>
        public static Rect Parse(string box)
        {
            if (string.IsNullOrEmpty(box))
                return null;
            var v = box.Split(',');
            return new Rect { Left = int.Parse(v[0]), Top = int.Parse(v[1]), Width = int.Parse(v[2]), Height = int.Parse(v[3]) };
        }
    }
}
