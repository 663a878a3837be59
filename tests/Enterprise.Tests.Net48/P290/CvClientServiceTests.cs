using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.CV;
using UiPath.CV.Client;
using UiPath.CV.Services;
using Xunit;

namespace Enterprise.Tests.Net48.P290
{
    public class CvClientServiceTests
    {
        private sealed class FakeCvClient : ICvClient
        {
            private readonly HttpStatusCode _status;
            private readonly string _answer;
            public HttpRequestMessage Request;
            public string Body;

            public FakeCvClient(HttpStatusCode status, string answer)
            {
                _status = status;
                _answer = answer;
            }

            public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                Body = await request.Content.ReadAsStringAsync();
                var response = new HttpResponseMessage(_status) { Content = new StringContent(_answer, Encoding.UTF8, "application/json") };
                return response;
            }
        }

        private static CvAnalysisRequest Request() => new CvAnalysisRequest
        {
            ImageData = new ImageData { Image = new byte[] { 1, 2, 3 }, ImageSize = new Size(1920, 1080) },
            ServerSettings = new ServerSettings("http://cv.test/server", " key ", false, null),
        };

        [Fact]
        public async Task DetectControls_PostsTheImageAndMapsBoxesLabelsAndOcr()
        {
            const string answer = @"{""predictions"":[{""labels"":["""",""button"",""inputbox""],
                ""detection_classes"":[1,2,1],""detection_boxes"":[[0,0,0.5,0.5],[0.5,0.5,1,1],[0,0,0.5,0.49]],
                ""detection_scores"":[0.9,0.8,0.7],""flags"":[1]}],
                ""responses"":[{""textAnnotations"":[{""description"":""Hi all"",""boundingPoly"":{""vertices"":[{""x"":0,""y"":0},{""x"":10,""y"":5}]}},
                {""description"":""Hi"",""boundingPoly"":{""vertices"":[{""x"":0,""y"":0},{""x"":4,""y"":5}]}}]}]}";
            var client = new FakeCvClient(HttpStatusCode.OK, answer);

            var response = await new CvClientService(client).DetectControlsAsync(Request(), CancellationToken.None);

            Assert.Equal("http://cv.test/server", client.Request.RequestUri.ToString().TrimEnd('/'));
            var body = JObject.Parse(client.Body);
            Assert.Equal("annotate_image", (string)body["signature_name"]);
            Assert.Equal("AQID", (string)body["instances"][0]["inputs"]["b64"]);
            Assert.Equal(new[] { VisionCategoryType.Button, VisionCategoryType.InputBox }, response.Labels);
            // The third box overlaps the first almost fully, so only the better-scored one stays.
            Assert.Equal(2, response.Rectangles.Length);
            Assert.Equal(new Rectangle(0, 0, 960, 540), response.Rectangles[0].Rectangle);
            Assert.Equal(CvFlagType.None, response.Rectangles[1].Flag);
            Assert.Equal("Hi all", response.ScrapeResult.Text);
            Assert.Single(response.ScrapeResult.TextInfo);
        }

        [Fact]
        public async Task DetectControls_ServerErrorGivesItsStatus_LocalServerMissingGivesServiceNotAvailable()
        {
            var failing = await new CvClientService(new FakeCvClient(HttpStatusCode.Forbidden, "{}")).DetectControlsAsync(Request(), CancellationToken.None);
            Assert.Equal(HttpStatusCode.Forbidden, failing.Error);

            var local = Request();
            local.ImageData = new ImageData { Image = new byte[] { 1 }, ImageSize = new Size(10, 10) };
            var localRequest = new CvAnalysisRequest { ImageData = local.ImageData, ServerSettings = new ServerSettings("x", null, true, null) };
            var missing = await new CvClientService(new FakeCvClient(HttpStatusCode.OK, "{}")).DetectControlsAsync(localRequest, CancellationToken.None);
            Assert.Equal(CVLocalServerResultCode.ServiceNotAvailable, missing.LocalServerError);
        }
    }
}
