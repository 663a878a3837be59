/*
 * JSON models for an image annotation response, where each text annotation has a description, a
 * score and a polygon of vertices. ToRectangle reduces that polygon to its axis-aligned bounding
 * box, and the service reads TextAnnotations from the first response.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.CV.Models
{
    public class Vertex
    {
        [JsonProperty("x")]
        public float X { get; set; }

        [JsonProperty("y")]
        public float Y { get; set; }
    }

    public class Status
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }

    public class BoundingPoly
    {
        [JsonProperty("vertices")]
        public List<Vertex> Vertices { get; set; }
    }

    public class EntityAnnotation
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("score")]
        public float Score { get; set; }

        [JsonProperty("boundingPoly")]
        public BoundingPoly BoundingPoly { get; set; }

        /// <summary>
        /// Coordinates are truncated to int before the min and max are taken. For example, vertices
        /// (1.7, 2) and (5.9, 8) give left 1, top 2, right 5 and bottom 8, which is a width of 4.
        /// An empty vertex list makes Min throw.
        /// </summary>
        public Rectangle ToRectangle()
        {
            var vertices = BoundingPoly.Vertices;

            int x0 = vertices.Min(v => (int)v.X);
            int y0 = vertices.Min(v => (int)v.Y);
            int x1 = vertices.Max(v => (int)v.X);
            int y1 = vertices.Max(v => (int)v.Y);

            return Rectangle.FromLTRB(x0, y0, x1, y1);
        }
    }

    public class AnnotateImageResponse
    {
        [JsonProperty("error")]
        public Status Error { get; set; }

        [JsonProperty("textAnnotations")]
        public List<EntityAnnotation> TextAnnotations { get; set; }
    }
}
