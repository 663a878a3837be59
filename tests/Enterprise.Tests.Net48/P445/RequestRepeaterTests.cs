using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.WebAppDotNetHook;
using Xunit;

namespace Enterprise.Tests.P445
{
    public class RequestRepeaterTests
    {
        private const string Request = "{\"id\":11,\"jsCode\":\"return 1\",\"timeout\":5000}";

        private static string Forward(int forwardType, string target = "null", bool fallback = false, string sapSdkLogs = "null") =>
            "{\"sapSdkLogs\":" + sapSdkLogs + ",\"crossFrameForward\":{" +
            "\"header\":{\"id\":11,\"metadataFlags\":0,\"timeout\":5000,\"requestIdx\":7,\"tabId\":3,\"customId\":\"c1\"}," +
            "\"data\":{\"forwardType\":" + forwardType + ",\"canFallbackToSameFrame\":" + (fallback ? "true" : "false") +
            ",\"targetFrameId\":" + target + ",\"customData\":{\"step\":2},\"errorResult\":{\"retCode\":1,\"error\":\"cannot forward\"}}}}";

        private static RequestResultRaw Ok(string data) => new RequestResultRaw(RequestResultCode.Success, data);

        [Fact]
        public async Task AnswerWithoutForwardIsReturnedAndTheFrameDisposed()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            main.Answer = _ => Ok("{\"retCode\":0,\"result\":\"1\"}");

            RequestResultRaw result = await RequestRepeater.ExecuteScript(main, Request);

            Assert.Equal(RequestResultCode.Success, result.Status);
            Assert.Equal("{\"retCode\":0,\"result\":\"1\"}", result.Data);
            Assert.Equal(Request, main.Requests.Single());
            Assert.Equal(1, main.DisposeCount);

            main.Answer = _ => new RequestResultRaw(RequestResultCode.Fail);
            Assert.Equal(RequestResultCode.Fail, (await RequestRepeater.ExecuteScript(main, Request)).Status);
        }

        [Fact]
        public async Task ForwardToChildRunsTheRequestInTheChildWithTheIndexAndDisposesTheOthers()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            var first = browser.Add(20, main, 0);
            var second = browser.Add(30, main, 1);
            main.Answer = _ => Ok(Forward(2, "{\"childFrameIndexInParent\":1}"));
            second.Answer = _ => Ok("{\"retCode\":0}");

            RequestResultRaw result = await RequestRepeater.ExecuteScript(main, Request);

            Assert.Equal("{\"retCode\":0}", result.Data);
            Assert.Empty(first.Requests);
            JObject forwarded = JObject.Parse(second.Requests.Single());
            Assert.Equal(30.0, (double)forwarded["frameId"]);
            Assert.Equal(3.0, (double)forwarded["tabId"]);
            Assert.Equal("c1", (string)forwarded["customId"]);
            Assert.Equal(11, (int)forwarded["id"]);
            Assert.Equal(2, (int)forwarded["crossFrameInput"]["forwardType"]);
            Assert.Equal(7, (int)forwarded["crossFrameInput"]["requestIdx"]);
            Assert.Equal(1.0, (double)forwarded["crossFrameInput"]["sourceFrameId"]["frameId"]);
            Assert.Equal(2, (int)forwarded["crossFrameInput"]["customData"]["step"]);
            Assert.Equal(1, main.DisposeCount);
            Assert.Equal(1, first.DisposeCount);
            Assert.Equal(1, second.DisposeCount);
        }

        [Fact]
        public async Task ForwardToParentAndToTargetFrameFollowTheHierarchy()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            var child = browser.Add(20, main, 0);
            var grandChild = browser.Add(40, child, 0);
            // frame 40 forwards to its parent, which sends the request back to frame 40 by id.
            child.Answer = _ => Ok(Forward(3, "{\"frameId\":40}"));
            int calls = 0;
            grandChild.Answer = _ => Ok(++calls == 1 ? Forward(1) : "{\"retCode\":0,\"done\":true}");

            RequestResultRaw result = await RequestRepeater.ExecuteScript(grandChild, Request);

            Assert.Equal("{\"retCode\":0,\"done\":true}", result.Data);
            Assert.Single(child.Requests);
            Assert.Equal(2, grandChild.Requests.Count);
            Assert.Empty(main.Requests);
        }

        [Fact]
        public async Task ForwardThatCannotBeFollowedReturnsTheScriptsErrorWithItsLogs()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            main.Answer = _ => Ok(Forward(1, sapSdkLogs: "[\"line 1\"]"));

            RequestResultRaw noParent = await RequestRepeater.ExecuteScript(main, Request);

            Assert.Equal(RequestResultCode.Success, noParent.Status);
            JObject error = JObject.Parse((string)noParent.Data);
            Assert.Equal("cannot forward", (string)error["error"]);
            Assert.Equal("line 1", (string)error["sapSdkLogs"][0]);

            var single = browser.Add(2);
            single.SingleFrame = true;
            single.Answer = _ => Ok(Forward(3, "{\"frameId\":1}"));
            RequestResultRaw singleFrame = await RequestRepeater.ExecuteScript(single, Request);
            Assert.Equal("cannot forward", (string)JObject.Parse((string)singleFrame.Data)["error"]);
            Assert.Single(main.Requests);
        }

        [Fact]
        public async Task MissingChildFallsBackToTheSameFrameUntilTheForwardLimit()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            main.Answer = _ => Ok(Forward(2, "{\"childFrameIndexInParent\":5}", fallback: true));

            RequestResultRaw result = await RequestRepeater.ExecuteScript(main, Request);

            Assert.Equal(100, main.Requests.Count);
            Assert.Equal(4, (int)JObject.Parse(main.Requests[1])["crossFrameInput"]["forwardType"]);
            Assert.Equal("cannot forward", (string)JObject.Parse((string)result.Data)["error"]);
        }

        [Fact]
        public async Task ForwardsToTheSameFrameStopAtTheTimeout()
        {
            var browser = new FakeBrowser();
            var main = browser.Add(1);
            main.Delay = TimeSpan.FromMilliseconds(40);
            main.Answer = _ => Ok(Forward(0));

            RequestResultRaw result = await RequestRepeater.ExecuteScript(main, Request, TimeSpan.FromMilliseconds(100));

            Assert.Equal(RequestResultCode.ScriptEvalTimeout, result.Status);
            Assert.InRange(main.Requests.Count, 1, 5);
            Assert.Equal(1, main.DisposeCount);
        }
    }
}
