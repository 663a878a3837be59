using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.CVLocalServer.Core;
using Xunit;

namespace Enterprise.Tests.P409
{
    public class CVLocalServerCoreTests
    {
        [Fact]
        public void SplitRequest_SlicesTheImageAndTheLastPartTakesTheRemainder()
        {
            var request = new CVLocalServerInputRequest { DetectOCR = true, DetectTables = true };
            request.PrepareForTransmission(Enumerable.Range(0, 10).Select(i => (byte)i).ToArray());

            var split = new CVLocalServerInputSplitRequest(request, 3);
            var slices = new List<byte[]>();
            for (var i = 0; i < split.NumberOfSplits; i++)
            {
                split.PopulateInput(request);
                Assert.True(split.DetectOCR && split.DetectTables && !split.DetectCells);
                slices.Add(split.ImageDataSplit);
            }

            Assert.Equal(new[] { 3, 3, 4 }, slices.Select(s => s.Length));
            Assert.Equal(request.ImageData, slices.SelectMany(s => s));
            Assert.Equal(10, split.FullImageDataLenth);
        }

        [Fact]
        public void Annotation_ToRectangle_GivesTheBoundsOfThePolygon()
        {
            var annotation = new LocalEntityAnnotation
            {
                BoundingPoly = new BoundingPoly { Vertices = new List<Vertex> { new(10.7f, 5), new(40, 2.2f), new(25, 30.9f) } }
            };

            Assert.Equal(System.Drawing.Rectangle.FromLTRB(10, 2, 40, 30), annotation.ToRectangle());
            Assert.Throws<InvalidOperationException>(() => new LocalEntityAnnotation { BoundingPoly = new BoundingPoly { Vertices = new List<Vertex>() } }.ToRectangle());
        }
    }
}
