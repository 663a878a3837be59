using System.Drawing;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Terminal.Data;
using UiPath.Terminal.Enums;
using UiPath.Terminal.Host.Service;
using Xunit;

namespace Enterprise.Tests.P068
{
    public class HostServiceTests
    {
        [Fact]
        public async Task Calls_before_a_connection_answer_that_there_is_no_provider()
        {
            var service = new HostService();
            var options = new CommandOptions();
            var field = new TerminalField { Row = 1, Column = 1, Length = 5 };

            Assert.True(await service.Ping());
            var text = JObject.Parse(await service.GetText(options));
            Assert.Equal((int)TerminalResultCode.InvalidProviderInstance, (int)text["ResultCode"]);
            Assert.Equal("", (string)text["Text"]);
            Assert.Equal((int)TerminalResultCode.InvalidProviderInstance, (int)JObject.Parse(await service.GetField(field, options))["ResultCode"]);
            Assert.Equal(TerminalResultCode.InvalidProviderInstance, (await service.GetScreen(options)).Error);
            Assert.Equal(TerminalResultCode.InvalidProviderInstance, await service.SendKeys("abc", options));
            Assert.Equal(TerminalResultCode.InvalidProviderInstance, await service.WaitText(field, "x", false, options));
            Assert.Equal(TerminalResultCode.ConnectionNotEstablished, await service.Disconnect(options));
            Assert.Equal(Color.Black, await service.GetColorAtPosition(1, 1, options));
            // Every call restarts the idle clock that the host's auto-close setting is checked against.
            Assert.False(HostService.IsIdle());
        }
    }
}
