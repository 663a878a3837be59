// The page's side of the web view panel's message bridge (its C# side is BrowserPlatform/AsyncMessagesAdapter.cs).
// Added to every document of the panel before the page's own scripts. Each message travels as a JSON envelope:
// { source, id, isResponse, message, error }. The studio replaces the two source tags before adding the script.
(function () {
    'use strict';
    var webview = window.chrome && window.chrome.webview;
    if (!webview || window.webViewPanel) {
        return;
    }

    var SOURCE_HOST = '<SourceHost>';
    var SOURCE_WEBVIEW = '<SourceWebView>';
    var pending = {};
    var lastId = 0;
    var messageHandler = null;

    function post(envelope) {
        envelope.source = SOURCE_WEBVIEW;
        webview.postMessage(JSON.stringify(envelope));
    }

    webview.addEventListener('message', function (event) {
        var envelope;
        try {
            envelope = typeof event.data === 'string' ? JSON.parse(event.data) : event.data;
        } catch (e) {
            return;
        }
        if (!envelope || envelope.source !== SOURCE_HOST) {
            return;
        }

        if (envelope.isResponse) {
            var request = pending[envelope.id];
            if (request) {
                delete pending[envelope.id];
                if (envelope.error) {
                    request.reject(new Error(envelope.error));
                } else {
                    request.resolve(envelope.message);
                }
            }
            return;
        }

        Promise.resolve()
            .then(function () { return messageHandler ? messageHandler(envelope.message) : null; })
            .then(function (result) {
                post({ id: envelope.id, isResponse: true, message: result == null ? null : String(result) });
            }, function (error) {
                post({ id: envelope.id, isResponse: true, message: null, error: String((error && error.message) || error) });
            });
    });

    window.webViewPanel = {
        // Sends a text message to the studio; the promise gives the studio's answer.
        sendMessage: function (message) {
            return new Promise(function (resolve, reject) {
                var id = 'w' + (++lastId);
                pending[id] = { resolve: resolve, reject: reject };
                post({ id: id, isResponse: false, message: String(message) });
            });
        },
        // Sets the function that answers the studio's messages (it may return a promise).
        onMessage: function (handler) {
            messageHandler = handler;
        }
    };
})();
