using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Core.Model;
using UiPath.Vision.OCR.Engine;

namespace UiPath.OCR.Core
{
    /// <summary>
    /// Turns the service's text annotations into words and characters. The first vertex of a box
    /// is the top-left corner of the text as it reads, so the direction from the first vertex to
    /// the second tells how the text is turned.
    /// </summary>
    internal static class CloudWordExtractor
    {
        public static TextInfo MapAnnotation(EntityAnnotation annotation)
        {
            return new TextInfo(annotation.Description, GetBox(annotation), (int)(annotation.Confidence * 100));
        }

        public static (ICollection<TextInfo>, ICollection<VisionCharacter>) Extract(List<EntityAnnotation> words)
        {
            var wordsInfo = new List<TextInfo>();
            var characters = new List<VisionCharacter>();
            for (var i = 0; i < words.Count; i++)
            {
                var word = MapAnnotation(words[i]);
                wordsInfo.Add(word);
                var rotation = GetRotation(words[i]);
                var wordCharacters = CharacterExtractionUtils.GetCharactersFromWordAndRectangle(word.Text, word.Box, i, rotation, true);
                wordCharacters.ForEach(c =>
                {
                    c.Rotation = rotation;
                    c.Confidence = word.Confidence;
                });
                characters.AddRange(wordCharacters);
            }
            return (wordsInfo, characters);
        }

        private static RectangleF GetBox(EntityAnnotation annotation)
        {
            var vertices = annotation.BoundingPoly?.Vertices;
            if (vertices == null || vertices.Count == 0)
                return RectangleF.Empty;
            return RectangleF.FromLTRB(vertices.Min(v => v.X), vertices.Min(v => v.Y), vertices.Max(v => v.X), vertices.Max(v => v.Y));
        }

        private static OCRRotation GetRotation(EntityAnnotation annotation)
        {
            var vertices = annotation.BoundingPoly?.Vertices;
            if (vertices == null || vertices.Count < 2)
                return OCRRotation.Rotate0;
            var dx = vertices[1].X - vertices[0].X;
            var dy = vertices[1].Y - vertices[0].Y;
            if (System.Math.Abs(dx) >= System.Math.Abs(dy))
                return dx >= 0 ? OCRRotation.Rotate0 : OCRRotation.Rotated180;
            return dy < 0 ? OCRRotation.Rotated90 : OCRRotation.Rotated270;
        }
    }
}
