/*
 * Serves terminal automation requests arriving over CoreIpc by forwarding them to one
 * TerminalServiceImpl that wraps a provider-specific terminal client. Connect picks the client
 * from the requested provider type, builds the wrapper with the caller's callback and stores it in
 * _serviceImpl. Other operations delegate to that wrapper or, when it is null, return a fixed
 * not-connected value. Every call except Shutdown is bracketed by a ScopedAction that restarts a
 * shared static stopwatch, which IsIdle reads to judge whether the host has been unused longer
 * than the configured auto-close time.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Newtonsoft.Json;

using UiPath.CoreIpc;

using UiPath.Terminal.Attachmate;
using UiPath.Terminal.AttachmateExtra;
using UiPath.Terminal.BlueZone;
using UiPath.Terminal.Data;
using UiPath.Terminal.Enums;
using UiPath.Terminal.Generic.EHLLApi;
using UiPath.Terminal.Helpers;
using UiPath.Terminal.Host.Properties;
using UiPath.Terminal.IBM;
using UiPath.Terminal.ReflectionUnix;
using UiPath.Terminal.Service;

using UiPath_Terminal = UiPath.Terminal.Properties.UiPath_Terminal;

namespace UiPath.Terminal.Host.Service
{
	public class HostService : ITerminalService
	{
		/// <summary>
		/// Set in Connect and read by every other operation; nothing in this class clears it, so
		/// once set each later Connect returns ConnectionAlreadyEstablished, even after Disconnect.
		/// </summary>
		private TerminalServiceImpl? _serviceImpl;

		#region Terminal Client Implementation Methods

		/// <summary>
		/// Each provider constructor sits in its own non-inlined method, so the JIT resolves that
		/// provider's types only when that method runs, not when Connect is compiled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetAttachmateTerminal() => new AttachmateTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetAttachmateExtraTerminal() => new AttachmateExtraTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetReflectionUnixTerminal() => new ReflectionUnixTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetReflectionIBMTerminal() => new ReflectionIbmTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetBlueZoneTerminal() => new BlueZoneTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetIBMTerminal() => new IBMTerminal();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetGenericTerminal() => new EhllTerminal();

		/// <summary>
		/// Choosing this provider makes Connect throw NotImplementedException with a message naming
		/// the replacement provider; _serviceImpl stays null because the throw comes before it is
		/// assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetUiPathTerminal() => throw new NotImplementedException(string.Format("The {0} provider is now deprecated. Use {1}", UiPath_Terminal.UiPathInternalProvider, UiPath_Terminal.UiPathNewProvider));

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ITerminalClient GetUiPathTerminalTT() => new UiPathTerminalTT();

		#endregion Terminal Client Implementation Methods

		#region Service Methods

		/// <summary>
		/// Returns ConnectionAlreadyEstablished if a wrapper exists, InvalidParameter for an
		/// unlisted provider type, and otherwise the wrapper's own connect result; the callback
		/// proxy is taken from the IPC message so the wrapper can report status to this caller.
		/// </summary>
		public async Task<TerminalResultCode> Connect(ConnectionData connectionData, CommandOptions options, Message message, CancellationToken cancellationToken = default)
		{
			ITerminalCallback callback = message.GetCallback<ITerminalCallback>();

			Log.Instance.Trace("HostService starting connection");

			// Restarts the idle stopwatch now and again when the method leaves, on early returns
			// and exceptions too, because a using declaration disposes on every exit path.
			using var _ = new ScopedAction(s_action);

			if (_serviceImpl != null)
				return await Task.FromResult(TerminalResultCode.ConnectionAlreadyEstablished);

			ITerminalClient client;
			switch (connectionData.ProviderType)
			{
				case TerminalProviderType.Attachmate:
					client = GetAttachmateTerminal();
					break;

				case TerminalProviderType.AttachmateExtra:
					client = GetAttachmateExtraTerminal();
					break;

				case TerminalProviderType.ReflectionUnix:
					client = GetReflectionUnixTerminal();
					break;

				case TerminalProviderType.ReflectionIBM:
					client = GetReflectionIBMTerminal();
					break;

				case TerminalProviderType.BlueZone:
					client = GetBlueZoneTerminal();
					break;

				case TerminalProviderType.IBM:
					client = GetIBMTerminal();
					break;

				case TerminalProviderType.Generic:
					client = GetGenericTerminal();
					break;

				case TerminalProviderType.UiPath:
					client = GetUiPathTerminal();
					break;

				case TerminalProviderType.UiPathTT:
					client = GetUiPathTerminalTT();
					break;

				default:
					return await Task.FromResult(TerminalResultCode.InvalidParameter);
			}

			// Create a new Terminal Service Implementation Wrapper
			_serviceImpl = new TerminalServiceImpl(client, callback);

			// Mimic the state machine by raising the ConnectionChanged callback
			await callback.ConnectionChanged(ConnectionStatus.Starting, TerminalResultCode.Success);

			// The wrapper is already stored here, so if the client connection then fails,
			// _serviceImpl still holds it and later Connect calls are refused.
			Log.Instance.Trace("HostService starting client connection");
			// synchronous in nature, even in case of start up failure (internal caught exceptions)
			// which get reflected in the connection result code
			var connectionResultCode = _serviceImpl.Connect(connectionData, options);
			Log.Instance.Trace("HostService starting client connection returned {0}", connectionResultCode);

			return connectionResultCode;
		}

		public async Task<TerminalResultCode> Disconnect(CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			// Without a wrapper this reports ConnectionNotEstablished, while the other operations
			// report InvalidProviderInstance.
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.Disconnect(options) : TerminalResultCode.ConnectionNotEstablished);
		}

		public async Task<string> GetField(TerminalField criteria, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);	

			// Text results go back as JSON of TextWithResultCode so the result code travels with
			// the text; with no wrapper the JSON carries empty text and InvalidProviderInstance.
			var text = new TextWithResultCode() { Text = string.Empty, ResultCode = TerminalResultCode.InvalidProviderInstance };
			if (_serviceImpl != null)
			{
				text.ResultCode = _serviceImpl.GetField(criteria, options, out string resultText);
				text.Text = resultText;
			}
			return await Task.FromResult(JsonConvert.SerializeObject(text));
		}

		public async Task<ScreenData> GetScreen(CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			// GetScreen carries the not-connected error inside ScreenData.Error rather than as a
			// separate return code.
			return await Task.FromResult(_serviceImpl == null ? new ScreenData { Error = TerminalResultCode.InvalidProviderInstance } : _serviceImpl.GetScreen(options));
		}

		public async Task<string> GetScreenArea(TerminalField criteria, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);

			var text = new TextWithResultCode() { Text = string.Empty, ResultCode = TerminalResultCode.InvalidProviderInstance };
			if (_serviceImpl != null)
			{
				text.ResultCode = _serviceImpl.GetScreenArea(criteria, options, out string resultText);
				text.Text = resultText;
			}
			return await Task.FromResult(JsonConvert.SerializeObject(text));
		}

		public async Task<string> GetText(CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);

			var text = new TextWithResultCode() { Text = string.Empty, ResultCode = TerminalResultCode.InvalidProviderInstance };
			if (_serviceImpl != null)
			{
				text.ResultCode = _serviceImpl.GetText(options, out string resultText);
				text.Text = resultText;
			}
			return await Task.FromResult(JsonConvert.SerializeObject(text));
		}

		public async Task<string> GetTextAtPosition(TerminalField criteria, int? length, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);

			var text = new TextWithResultCode() { Text = string.Empty, ResultCode = TerminalResultCode.InvalidProviderInstance };
			if (_serviceImpl != null)
			{
				text.ResultCode = _serviceImpl.GetTextAtPosition(criteria, length, options, out string resultText);
				text.Text = resultText;
			}
			return await Task.FromResult(JsonConvert.SerializeObject(text));
		}

		public async Task<TerminalResultCode> MoveCursor(CursorPosition cursor, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.MoveCursor(cursor, options) : TerminalResultCode.InvalidProviderInstance);
		}

		public async Task<bool> Ping(CancellationToken cancellationToken = default)
		{
			// Does no work but still restarts the idle stopwatch, so a client that only pings
			// keeps IsIdle false.
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(true);
		}

		public async Task<TerminalResultCode> SendControlKey(ControlKey key, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.SendControlKey(key, options) : TerminalResultCode.InvalidProviderInstance);
		}

		public async Task<TerminalResultCode> SendKeys(string keys, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.SendKeys(keys, options) : TerminalResultCode.InvalidProviderInstance);
		}

		public async Task<TerminalResultCode> SetField(TerminalField criteria, string text, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.SetField(criteria, text, options) : TerminalResultCode.InvalidProviderInstance);
		}

		/// <summary>
		/// Not wrapped in ScopedAction, so it leaves the idle timer alone; the static
		/// TerminalServiceImpl.Shutdown is called only when a wrapper exists.
		/// </summary>
		public async Task<TerminalResultCode> Shutdown(CommandOptions options, CancellationToken cancellationToken = default)
		{
			TerminalResultCode result = _serviceImpl != null ? TerminalServiceImpl.Shutdown(options) : TerminalResultCode.InvalidProviderInstance;
			// Application.Exit asks the Windows Forms message loops to close and returns, so the
			// result is still sent back to the caller.
			Application.Exit();
			return await Task.FromResult(result);
		}

		public async Task<TerminalResultCode> WaitText(TerminalField criteria, string text, bool matchCase, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.WaitText(criteria, text, matchCase, options) : TerminalResultCode.InvalidProviderInstance);
		}

		public async Task<Color> GetColorAtPosition(int row, int column, CommandOptions options, CancellationToken cancellationToken = default)
		{
			using var _ = new ScopedAction(s_action);
			// Color.Black is the not-connected value, so callers cannot tell that case from a real
			// black cell.
			return await Task.FromResult(_serviceImpl != null ? _serviceImpl.GetColorAtPosition(row, column, options) : Color.Black);
		}

		#endregion Service Methods

		/// <summary>
		/// True when more than Settings.Default.IdleTimeAutoClose has passed since the last
		/// stopwatch restart; with a five-minute setting and the last call finished six minutes ago
		/// it returns true. The lock keeps this read from interleaving with a Restart.
		/// </summary>
		public static bool IsIdle()
		{
			lock (s_syncObject)
			{
				return s_idleStopwath.Elapsed > Settings.Default.IdleTimeAutoClose;
			}
		}

		/// <summary>
		/// Runs the same action once on construction and once on Dispose, letting a using
		/// declaration bracket a method body.
		/// </summary>
		private class ScopedAction : IDisposable
		{
			private Action _action;

			public ScopedAction(Action action)
			{
				_action = action;
				_action();
			}

			public void Dispose() => _action();
		}

		/// <summary>
		/// Started when the type initializes, so before any call the idle time counts from class
		/// load.
		/// </summary>
		private static readonly System.Diagnostics.Stopwatch s_idleStopwath = System.Diagnostics.Stopwatch.StartNew();
		private static readonly object s_syncObject = new object();

		/// <summary>
		/// Static, so every HostService instance shares one idle clock; the lock pairs with the one
		/// in IsIdle.
		/// </summary>
		private static readonly Action s_action = () =>
		{
			lock (s_syncObject)
			{
				s_idleStopwath.Restart();
			}
		};
	}
}
