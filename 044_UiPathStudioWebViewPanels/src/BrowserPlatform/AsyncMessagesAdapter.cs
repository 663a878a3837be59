using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.WebViewPanels.BrowserPlatform;

/// <summary>
/// Request and answer over the browser's text messages, matched with the panel's JS API
/// (Properties/WebViewPanelJsApi.js): each message travels in an envelope that names its side, its id and
/// whether it answers an earlier one. Requests from the page go to the panel's handler, whose result (or
/// error) is posted back; requests from the studio wait for the page's answer.
/// </summary>
internal sealed class AsyncMessagesAdapter
{
    internal const string SourceHost = "SourceHost";
    internal const string SourceWebView = "SourceWebView";

    private readonly IWebView2WpfControl _webView;
    private readonly Func<string, Task<string>> _messageReceivedHandler;
    private readonly IDispatcherService _dispatcherService;
    private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _pendingRequests = new();
    private int _lastRequestId;

    public AsyncMessagesAdapter(IWebView2WpfControl webView, Func<string, Task<string>> messageReceivedHandler, IDispatcherService dispatcherService)
    {
        _webView = webView;
        _messageReceivedHandler = messageReceivedHandler;
        _dispatcherService = dispatcherService;
        _webView.WebMessageReceived += WebView_WebMessageReceived;
    }

    /// <summary>Sends the message to the page; done with the page's answer.</summary>
    public async Task<string> SendMessage(string message)
    {
        var id = Interlocked.Increment(ref _lastRequestId).ToString();
        var answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _pendingRequests[id] = answer;
        try
        {
            await Post(new MessageEnvelope { Source = SourceHost, Id = id, Message = message });
        }
        catch
        {
            _pendingRequests.TryRemove(id, out _);
            throw;
        }

        return await answer.Task;
    }

    private async void WebView_WebMessageReceived(object sender, string text)
    {
        MessageEnvelope envelope;
        try
        {
            envelope = JsonConvert.DeserializeObject<MessageEnvelope>(text);
        }
        catch (JsonException e)
        {
            Trace.TraceWarning($"WebView panel message is not an envelope: {e.Message}");
            return;
        }

        if (envelope?.Source != SourceWebView || envelope.Id is null)
        {
            return;
        }

        if (envelope.IsResponse)
        {
            if (_pendingRequests.TryRemove(envelope.Id, out var answer))
            {
                if (envelope.Error is null)
                {
                    answer.TrySetResult(envelope.Message);
                }
                else
                {
                    answer.TrySetException(new InvalidOperationException(envelope.Error));
                }
            }

            return;
        }

        var response = new MessageEnvelope { Source = SourceHost, Id = envelope.Id, IsResponse = true };
        try
        {
            response.Message = await _messageReceivedHandler(envelope.Message);
        }
        catch (Exception e)
        {
            Trace.TraceError($"WebView panel message handler failed: {e}");
            response.Error = e.Message;
        }

        try
        {
            await Post(response);
        }
        catch (Exception e)
        {
            Trace.TraceError($"WebView panel answer could not be posted: {e}");
        }
    }

    private Task Post(MessageEnvelope envelope)
    {
        var text = JsonConvert.SerializeObject(envelope);
        return _dispatcherService.InvokeAsync(() =>
        {
            var core = _webView.CoreWebView2 ?? throw new InvalidOperationException("The web view panel has no browser core yet.");
            core.PostWebMessageAsString(text);
        });
    }

    private sealed class MessageEnvelope
    {
        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("isResponse")]
        public bool IsResponse { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
        public string Error { get; set; }
    }
}
