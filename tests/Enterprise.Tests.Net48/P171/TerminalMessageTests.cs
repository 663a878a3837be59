using System.Text.Json;
using UiPath.Studio.Terminal;
using UiPath.Studio.Terminal.Messages;
using Xunit;

namespace Enterprise.Tests.P171
{
    /// <summary>The JSON messages between the bridge and the terminal page.</summary>
    public class TerminalMessageTests
    {
        [Fact]
        public void Page_messages_are_read_by_their_type()
        {
            var resize = Assert.IsType<ResizeMessage>(TerminalMessage.Parse("{\"type\":\"resize\",\"terminalId\":\"t2\",\"cols\":120,\"rows\":40,\"seq\":7}"));
            Assert.Equal(("t2", 120, 40, 7), (resize.TerminalId, resize.Cols, resize.Rows, resize.Seq));

            var reorder = Assert.IsType<ReorderMessage>(TerminalMessage.Parse("{\"type\":\"reorder\",\"order\":[\"t3\",\"t1\"]}"));
            Assert.Equal(new[] { "t3", "t1" }, reorder.Order);

            Assert.IsType<ReadyMessage>(TerminalMessage.Parse("{\"type\":\"ready\"}"));
            Assert.Equal("t1", Assert.IsType<CloseOthersMessage>(TerminalMessage.Parse("{\"type\":\"closeOthers\",\"terminalId\":\"t1\"}")).TerminalId);
            Assert.Null(TerminalMessage.Parse("{\"type\":\"unknown\"}"));
            Assert.Null(TerminalMessage.Parse("[1]"));
            Assert.ThrowsAny<JsonException>(() => TerminalMessage.Parse("{"));
        }

        [Fact]
        public void Bridge_messages_carry_their_type_and_camel_case_fields()
        {
            var sync = new SyncMessage
            {
                ActiveId = "t1",
                Terminals = { new SyncTerminal { Id = "t1", Title = "bash", Working = true } },
                Colors = new[] { new TerminalColorOption("green", "Green", "#539D2F") },
                Labels = new TerminalStripLabels { NewTerminal = "New terminal" },
            };

            using var json = JsonDocument.Parse(JsonSerializer.Serialize(sync, sync.GetType()));
            var root = json.RootElement;

            Assert.Equal("sync", root.GetProperty("type").GetString());
            Assert.True(root.GetProperty("terminals")[0].GetProperty("working").GetBoolean());
            Assert.Equal("green", root.GetProperty("colors")[0].GetProperty("id").GetString());
            Assert.Equal("New terminal", root.GetProperty("labels").GetProperty("newTerminal").GetString());
            Assert.False(root.GetProperty("labels").TryGetProperty("Colors", out _));
            Assert.Equal("resizeAck", JsonDocument.Parse(JsonSerializer.Serialize(new ResizeAckMessage())).RootElement.GetProperty("type").GetString());
        }
    }
}
