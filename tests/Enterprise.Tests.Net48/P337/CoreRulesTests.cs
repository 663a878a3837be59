using System;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Core;
using UiPath.Vision.Core.OCR;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;
using Xunit;

namespace Enterprise.Tests.P337
{
    public class CoreRulesTests
    {
        [Fact]
        public void IsEngineError_FollowsTheCodesAttribute()
        {
            Assert.True(OCRResultCode.MicrosoftCloudEngineError.IsEngineError());
            Assert.False(OCRResultCode.OCRCancelled.IsEngineError());
        }

        [Fact]
        public void CharacterBoxes_SplitTheWordInReadingOrder()
        {
            var upright = CharacterExtractionUtils.GetCharactersFromWordAndRectangle("abc", new RectangleF(0, 0, 30, 10), 4, OCRRotation.Rotate0, addSpace: true);
            Assert.Equal(new[] { 0f, 10f, 20f, 30f }, upright.Select(c => c.Box.Left));
            Assert.Equal(' ', upright.Last().Character);
            Assert.All(upright, c => Assert.Equal(4, c.WordIndex));

            var upsideDown = CharacterExtractionUtils.GetCharactersFromWordAndRectangle("abc", new RectangleF(0, 0, 30, 10), 0, OCRRotation.Rotated180);
            Assert.Equal(new[] { 20f, 10f, 0f }, upsideDown.Select(c => c.Box.Left));

            Assert.Empty(CharacterExtractionUtils.GetCharactersFromWordAndRectangle(" ", new RectangleF(0, 0, 30, 10), 0, OCRRotation.Rotate0));
        }

        [Fact]
        public void OneTimeStream_ReadsAcrossChunks_ThenRefusesASecondRead()
        {
            var data = Enumerable.Range(0, 1048576 + 1000).Select(i => (byte)(i % 251)).ToArray();
            using (var stream = new OneTimeSequentialReadStream())
            {
                stream.Write(data, 0, data.Length);
                stream.Position = 0;
                var read = new byte[data.Length];
                var total = 0;
                int n;
                while ((n = stream.Read(read, total, read.Length - total)) > 0) total += n;
                Assert.Equal(data, read);

                stream.Position = 0;
                var e = Assert.Throws<OCRException>(() => stream.Read(read, 0, 10));
                Assert.Equal(OCRResultCode.EngineError, e.ResultCode);
            }
        }
    }
}
