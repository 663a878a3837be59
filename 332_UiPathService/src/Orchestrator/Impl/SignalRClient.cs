/*
 * Keeps a SignalR hub connection to Orchestrator open, subscribed to the topic named by the
 * machine key, and raises NotificationReceived for each notification it can parse. InitHub builds
 * the connection and starts a background reconnect loop before the first connection attempt.
 * Connection failures, Closed and Error events all set one AutoResetEvent, which the loop waits on
 * before reconnecting and resubscribing. ShutdownHub cancels the loop, unsubscribes and stops the
 * connection.
 */
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;
using Microsoft.AspNet.SignalR.Client.Transports;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Models;
using UiPath.Shared;

namespace UiPath.Service.Orchestrator.Impl
{
	internal class SignalRClient : ISignalRClient
	{
		public event Action<SignalRNotification> NotificationReceived;

		/// <summary>
		/// Used both as the hub stop timeout and as the limit on waiting for the reconnect task
		/// during shutdown.
		/// </summary>
		private TimeSpan _stopTimeout = TimeSpan.FromSeconds(2);

		private readonly string _machineKey;
		private readonly ISignalRSettings _settings;

		private readonly CancellationTokenSource _ctsReconnect = new CancellationTokenSource();
		/// <summary>
		/// Auto-reset, so several Set calls made before the loop waits lead to only one reconnect
		/// attempt.
		/// </summary>
		private readonly AutoResetEvent _signalReconnect = new AutoResetEvent(false);

		private HubConnection _hubConnection = null;
		private IHubProxy _hubProxy = null;
		private IDisposable _disposableNotificationReceived = null;

		private Task _taskReconnect = null;

		public SignalRClient(string machineKey, ISignalRSettings settings)
		{
			_machineKey = machineKey;
			_settings = settings;
		}

		public async Task InitHub(string hubUrl, string hubName)
		{
			_hubConnection = new HubConnection(hubUrl)
			{
				Credentials = CredentialCache.DefaultCredentials,
			};

			// The machine key is sent as a header on every request and is also used as the
			// subscription topic.
			_hubConnection.Headers.Add("X-ROBOT-LICENSE", _machineKey);

			_hubProxy = _hubConnection.CreateHubProxy(hubName);
			_hubConnection.Reconnected += delegate ()
			{
				Trace.TraceInformation("Reconnected to communication channel.");
			};
			_hubConnection.Closed += delegate ()
			{
				Trace.TraceWarning("Communication channel closed.");
				_signalReconnect.Set();
			};
			_hubConnection.Error += delegate (Exception obj)
			{
				Trace.TraceWarning($"Communication channel threw an error on {obj.GetBaseException().Message}");
				_signalReconnect.Set();
			};

			// The loop starts before the first attempt, so if that attempt fails, the signal it
			// sets already has a waiter.
			_taskReconnect = Task.Run(async () => { await ReconnectHubAsync(); });

			await EstablishCommunication();
		}

		public async Task ShutdownHub()
		{
			// Cancelling first lets the reconnect loop exit instead of reconnecting after the Stop
			// below raises Closed.
			_ctsReconnect.Cancel();
			try
			{
				_disposableNotificationReceived?.Dispose();
				_disposableNotificationReceived = null;
				// A failed unsubscribe is only logged, so shutdown still stops and disposes the
				// connection.
				await _hubProxy.Invoke("unsubscribe", _machineKey);
			}
			catch (Exception ex)
			{
				Trace.TraceWarning("Unsubscribe failed, err : " + ex.Message);
			}
			if (_hubConnection != null)
			{
				_hubConnection.Stop(_stopTimeout);
				_hubConnection.Dispose();
				_hubConnection = null;
			}
			if (_taskReconnect != null)
			{
				// Waits at most two seconds; the loop may still be blocked and is not awaited
				// further.
				_taskReconnect.Wait(_stopTimeout);
				_taskReconnect = null;
			}
		}

		private void NotificationCallback(object obj)
		{
			if (obj == null)
			{
				return;
			}

			try
			{
				var notification = JsonParser.DeserializeObject<SignalRNotification>(obj.ToString());
				if (notification == null)
				{
					Trace.TraceError($"{nameof(SignalRClient)}: Notification deserialized to null");
					return;
				}

				// Subscriber exceptions are caught below as well and are logged as parse failures.
				NotificationReceived?.Invoke(notification);
			}
			catch (Exception ex)
			{
				Trace.TraceError($"SignalR - Failed to parse notification " + ex.Message);
			}

		}

		private async Task ReconnectHubAsync()
		{
			var ct = _ctsReconnect.Token;
			while (true)
			{
				try
				{
					// when hub is null it means that there is no connection or client is shut down
					if (_hubConnection == null)
					{
						return;
					}

					// The delay limits reconnect attempts to one every ten seconds; cancelling it
					// during shutdown throws OperationCanceledException, which ends the loop.
					await Task.Delay(10000, ct);

					// Blocks a pool thread until either cancellation (index 0) or a reconnect
					// signal arrives.
					if (WaitHandle.WaitAny(new WaitHandle[] { ct.WaitHandle, _signalReconnect }) == 0)
					{
						return; //cancel requested
					}

					await EstablishCommunication();
				}
				catch (OperationCanceledException)
				{
					break;
				}
				catch (Exception ex)
				{
					Trace.TraceError($"ReconnectHub error : " + ex.Message);
				}
			}
		}

		private async Task<bool> EstablishCommunication()
		{
			try
			{
				Trace.TraceInformation("Trying establish hub communication...");
				var isSuccessful = await StartHubConnection();
				if (isSuccessful)
				{
					Trace.TraceInformation("Connected to communication channel.");
					await Subscribe();
					return true;
				}
				else
				{
					Trace.TraceWarning("Unable to connect to communication channel.");
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.GetBaseException().ToString());
			}

			// Only reached on failure; the signal makes the loop retry after its next delay.
			_signalReconnect.Set();
			return false;
		}

		private async Task<bool> StartHubConnection()
		{
			try
			{
				Trace.TraceInformation("StartHubConnection Connecting ...");
				List<IClientTransport> transports = new List<IClientTransport>();
				var httpClient = new DefaultHttpClient();
				// Transports are added in the order WebSocket, ServerSentEvents, LongPolling, and
				// only for flags set in the settings.
				if (_settings.SignalRTransports.HasFlag(SignalRTransports.WebSocket))
					transports.Add(new WebSocketTransport(httpClient));
				if (_settings.SignalRTransports.HasFlag(SignalRTransports.ServerSentEvents))
					transports.Add(new ServerSentEventsTransport(httpClient));
				if (_settings.SignalRTransports.HasFlag(SignalRTransports.LongPolling))
					transports.Add(new LongPollingTransport(httpClient));
				await _hubConnection.Start(new AutoTransport(httpClient, transports));

				return true;
			}
			catch (Exception ex)
			{
				Trace.TraceError("HubConnection start failed, err : " + ex.Message + " ");
			}

			return false;
		}

		private async Task Subscribe()
		{
			Trace.TraceInformation("UpdatesReceiver Subscribe to topic: " + _machineKey);

			// The previous handler is disposed so that reconnects do not register duplicate
			// callbacks for the same topic.
			_disposableNotificationReceived?.Dispose();
			_disposableNotificationReceived = null;
			// The handler is registered before subscribing, so a notification sent right after the
			// subscribe call is still handled.
			_disposableNotificationReceived = _hubProxy.On(_machineKey, NotificationCallback);

			try
			{
				await _hubProxy.Invoke("subscribe", _machineKey);
			}
			catch (Exception ex)
			{
				Trace.TraceError("Subscribe hub failed, err : " + ex.Message + " ");
			}
		}
	}
}
