using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Code.Shared.BrowserNative;
using UiPath.Code.Shared.BrowserRequests;
using UiPath.CodeGenerator.Annotations.GeneratorSettings;
using UiPath.WebAppDotNetHook;
using Xunit;

namespace Enterprise.Tests.P445
{
    public class CallbackRequestTests
    {
        private static Task<RequestResult<BaseResponse>> Process(CallbackRequestWithBrowser<InjectAndRunJsRequest, InjectAndRunJsResponse> handler, IBrowser browser, string json) =>
            ((CallbackRequestWithBrowserBase)handler).Process(browser, new InputMessage(json == null ? null : JObject.Parse(json)));

        [Fact]
        public async Task HandlerGetsTheParsedRequestAndItsAnswerIsWidened()
        {
            var browser = new FakeBrowser();
            HandlerWithBrowserArgs<InjectAndRunJsRequest> seen = null;
            var handler = new CallbackRequestWithBrowser<InjectAndRunJsRequest, InjectAndRunJsResponse>(args =>
            {
                seen = args;
                return Task.FromResult(new RequestResult<InjectAndRunJsResponse>(new InjectAndRunJsResponse(0, "2")));
            });

            RequestResult<BaseResponse> result = await Process(handler, browser,
                "{\"id\":11,\"metadataFlags\":0,\"timeout\":5000,\"jsCode\":\"return 1 + 1\",\"input\":\"x\",\"executionWorld\":1}");

            Assert.Same(browser, seen.Browser);
            Assert.Equal(ENativeMessage.InjectAndRunJs, seen.Request.Id);
            Assert.Equal(5000UL, seen.Request.Timeout);
            Assert.Equal("return 1 + 1", seen.Request.JavascriptCode);
            Assert.Equal(UiPath.Code.Shared.InteropDefines.InjectJsExecutionWorld.PageWorld, seen.Request.ExecutionWorld);
            Assert.Equal(RequestResultCode.Success, result.Status);
            Assert.Equal("2", Assert.IsType<InjectAndRunJsResponse>(result.Data).Result);
        }

        [Fact]
        public async Task StatusWithoutDataPassesAndUnparsableInputNeverReachesTheHandler()
        {
            int calls = 0;
            var handler = new CallbackRequestWithBrowser<InjectAndRunJsRequest, InjectAndRunJsResponse>(args =>
            {
                calls++;
                return Task.FromResult(new RequestResult<InjectAndRunJsResponse>(RequestResultCode.ScriptEvalTimeout));
            });

            Assert.Equal(RequestResultCode.ScriptEvalTimeout, (await Process(handler, new FakeBrowser(), "{\"jsCode\":\"x\"}")).Status);
            Assert.Null((await Process(handler, new FakeBrowser(), "{\"jsCode\":\"x\"}")).Data);

            Assert.Equal(RequestResultCode.InputErrorJsonParse, (await Process(handler, new FakeBrowser(), "{\"jsCode\":5}")).Status);
            Assert.Equal(RequestResultCode.InputErrorJsonParse, (await Process(handler, new FakeBrowser(), null)).Status);
            Assert.Equal(2, calls);
        }

        /// <summary>
        /// The C++ constructor of a browser request takes its id, flags and timeout from the
        /// request's CppConstructorValue attributes; the C# constructor must give the same.
        /// </summary>
        [Fact]
        public void BrowserRequestsAgreeWithTheirGeneratedConstructorValues()
        {
            Type[] types;
            try
            {
                types = typeof(BaseRequest).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Mono has no WPF: the element tools' types don't load, the requests do.
                types = e.Types.Where(t => t != null).ToArray();
            }
            var requestTypes = types
                .Where(t => t.Namespace == typeof(BaseRequest).Namespace && typeof(BaseRequest).IsAssignableFrom(t) && t.GetCustomAttributes<CppConstructorValueAttribute>().Any())
                .ToList();
            Assert.Equal(17, requestTypes.Count);

            foreach (Type type in requestTypes)
            {
                object request = Activator.CreateInstance(type);
                foreach (var value in type.GetCustomAttributes<CppConstructorValueAttribute>())
                {
                    Assert.True(value.Value.Equals(type.GetProperty(value.MemberName).GetValue(request)),
                        $"{type.Name}.{value.MemberName} is {type.GetProperty(value.MemberName).GetValue(request)}, its generated constructor sets {value.Value}");
                }
            }
        }
    }
}
