using Ralmera.TTermCore;
using Xunit;

namespace Enterprise.Tests.P187
{
    /// <summary>
    /// The engine hands each session its events as an id and a JSON payload; the session keeps
    /// the state that its waits read and raises the matching event. The engine itself (a native
    /// library) is not on this machine: the session is built without it, as its constructor allows.
    /// </summary>
    public class TTSessionEventTests
    {
        [Fact]
        public void A_connect_state_event_updates_the_session_and_reaches_subscribers()
        {
            var session = new TTSession();
            ConnectStateEventArgs seen = null;
            session.ConnectStateEvent += (s, e) => seen = e;

            session.eventDispatcher((int)TTermEvents.ConnectState, "", "{\"state\":" + (int)CommConnectState.ccsConnected + ",\"manualAction\":true}");

            Assert.Equal(CommConnectState.ccsConnected, session.GetConnectState());
            Assert.True(seen.manualAction);
        }

        [Fact]
        public void Events_are_routed_by_their_engine_number()
        {
            var session = new TTSession();
            KeyboardStateChangeEventArgs keyboard = null;
            CursorMovedEventArgs cursor = null;
            session.KeyboardStateChangeEvent += (s, e) => keyboard = e;
            session.CursorMovedEvent += (s, e) => cursor = e;

            session.eventDispatcher(ttdefs.NEV_KBDSTATECHANGE, "", "{\"newState\":1,\"oldState\":0}");
            session.eventDispatcher(ttdefs.NEVX_ON_CURSOR_MOVED, "", "{}");

            Assert.Equal((int)KeyboardState.KB_LOCKED, keyboard.newState);
            Assert.NotNull(cursor);
        }

        [Fact]
        public void A_malformed_payload_is_passed_to_the_caller()
        {
            var session = new TTSession();

            Assert.ThrowsAny<Newtonsoft.Json.JsonException>(() => session.eventDispatcher((int)TTermEvents.ConnectState, "", "{state:"));
        }
    }
}
