/*
 * Lets a second launch hand its command-line arguments to the already-running instance over a
 * named channel whose name is built per user. The running instance calls EnterListenMode once,
 * which starts a long-running listener that feeds received arguments to the app and brings it to
 * the foreground until the app exits.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.UIAutomationNext.API;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Helper class for single instance functionality
/// </summary>
internal static class SingleInstanceHelper
{
    /// <summary>
    /// Backslashes in the user name become dashes, and the user name gives each user a separate
    /// channel name.
    /// </summary>
    private static readonly string s_pipeName = $"UiPath.ClipboardAI.exe-{Environment.UserName.Replace('\\', '-')}";
    private struct SingleInstanceInfo
    {
        public ISingleInstanceApp App { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
    public static async Task ShowRunningInstance(string[] args)
    {
        CommunicationChannelClient client = new CommunicationChannelClient(s_pipeName);
        // The request is cancelled if the running instance has not handled it within 30 seconds.
        var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        await client.ProcessRequest<string[]>(args, cts.Token);
    }

    public static void EnterListenMode(ISingleInstanceApp app)
    {
        var cts = new CancellationTokenSource();
        // Exiting the app cancels the token, which ends the listener's pending wait for a request.
        app.Exit += (_, _) => cts.Cancel();

        var info = new SingleInstanceInfo { App = app, CancellationToken = cts.Token };
        Task.Factory.StartNew(ListenThread, info, cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
    }

    private static async Task ListenThread(object info)
    {
        var singleInstanceInfo = (SingleInstanceInfo)info;
        var server = new CommunicationChannelServer<string[]>(s_pipeName, null);
        var app = singleInstanceInfo.App;
        try
        {
            while (app.IsRunning)
            {
                var request = await server.GetRequest(false, singleInstanceInfo.CancellationToken);
                if (request != null)
                {
                    app.HandleCommandLine(request);
                }
                // Checked again because handling the command line may have stopped the app; a null
                // request still brings the app forward.
                if (app.IsRunning)
                {
                    app.ToForeground();
                }
            }
        }
        catch (Exception e)
        {
            e.Trace(TraceEventType.Error);
            app?.SendException(e);
        }
    }
}
