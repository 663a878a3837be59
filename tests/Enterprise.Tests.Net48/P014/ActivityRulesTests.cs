using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Newtonsoft.Json.Linq;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Orchestrator.Client.Models;
using UiPath.OrchestratorClient.Utilities;
using UiPath.Shared;
using UiPath.Vision.OCR;
using Xunit;

namespace Enterprise.Tests.P014
{
    public class ActivityRulesTests
    {
        [Fact]
        public void The_element_found_by_an_anchor_is_the_nearest_one_on_the_anchors_side()
        {
            var anchor = new Rectangle(100, 100, 20, 10);
            var candidates = new List<Rectangle>
            {
                new Rectangle(60, 100, 20, 10),   // left of the anchor
                new Rectangle(140, 100, 20, 10),  // right of it
                new Rectangle(300, 100, 20, 10),  // further right
                new Rectangle(100, 60, 20, 10),   // above it
                anchor
            };

            // The anchor on the left means the element lies to its right.
            Assert.Equal(1, AnchorElement.Nearest(anchor, candidates, AnchorPosition.Left));
            Assert.Equal(0, AnchorElement.Nearest(anchor, candidates, AnchorPosition.Right));
            Assert.Equal(3, AnchorElement.Nearest(anchor, candidates, AnchorPosition.Bottom));
            Assert.Equal(-1, AnchorElement.Nearest(anchor, new List<Rectangle> { anchor, new Rectangle(100, 60, 20, 10) }, AnchorPosition.Top));
            Assert.Contains(AnchorElement.Nearest(anchor, candidates, AnchorPosition.Auto), new[] { 0, 1, 3 });
        }

        [Fact]
        public void Ocr_words_become_lines_of_text_in_which_a_searched_word_keeps_its_box()
        {
            var words = new List<KeyValuePair<Rectangle, string>>
            {
                new KeyValuePair<Rectangle, string>(new Rectangle(0, 0, 50, 10), "Hello"),
                new KeyValuePair<Rectangle, string>(new Rectangle(60, 1, 50, 10), "world"),
                new KeyValuePair<Rectangle, string>(new Rectangle(0, 20, 40, 10), "Second"),
                new KeyValuePair<Rectangle, string>(new Rectangle(50, 20, 30, 10), "line"),
            };

            var text = OCRHelper.FormatText(words);
            Assert.Equal("Hello world" + Environment.NewLine + "Second line", text);
            Assert.Equal(string.Empty, OCRHelper.FormatText(null));

            // The search that finds OCR text on screen takes the text and the word boxes together.
            var infos = words.ConvertAll(w => new TextInfo(w.Value, w.Key)).ToArray();
            var region = new ScrapeResult(text, infos).GetTextRegion("line", 0, CancellationToken.None);
            Assert.Equal(new Rectangle(50, 20, 30, 10), region.Rectangle);
        }

        [Fact]
        public void An_output_read_back_from_plain_json_takes_its_arguments_type()
        {
            Assert.Equal(42, 42L.DeserializeArgument(typeof(int)));
            Assert.Equal(new DateTime(2020, 5, 6), "2020-05-06T00:00:00".DeserializeArgument(typeof(DateTime)));
            var dictionary = (Dictionary<string, int>)JObject.Parse("{\"a\":1}").DeserializeArgument(typeof(Dictionary<string, int>));
            Assert.Equal(1, dictionary["a"]);
        }

        [Fact]
        public void A_queue_item_from_the_server_keeps_the_id_of_its_queue()
        {
            var item = new QueueItemDto { Id = 5, QueueDefinitionId = 7 }.ToQueueItem();
            Assert.Equal(7, item.QueueDefinitionId);
        }
    }
}
