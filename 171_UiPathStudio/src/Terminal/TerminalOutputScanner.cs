/*
 * Finds working-directory and command-lifecycle markers in raw terminal output, one read chunk at
 * a time. Scan feeds each byte to a state machine kept in the fields, so an OSC sequence split
 * across chunks is still recognized. BeginOsc resets the per-sequence state, and Finish decodes
 * the buffered payload through Parse when BEL or ESC backslash ends the sequence. Only codes 7 and
 * 133 keep their payload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UiPath.Studio.Terminal
{
    /// <summary>
    /// Result of one recognized sequence: Parse sets ExitCode only for CommandFinished and Path
    /// only for WorkingDirectory.
    /// </summary>
    internal readonly struct TerminalMarker
    {
        public TerminalMarker(TerminalMarkerKind kind, int? exitCode = null, string path = "")
        {
            Kind = kind;
            ExitCode = exitCode;
            Path = path;
        }

        public TerminalMarkerKind Kind { get; }

        public int? ExitCode { get; }

        public string Path { get; }
    }

    /// <summary>
    /// Incrementally extracts only the OSC markers that the pane needs while leaving the original
    /// byte stream untouched. It retains parser state across read chunks.
    /// </summary>
    internal sealed class TerminalOutputScanner
    {
        /// <summary>
        /// Payload bytes beyond this cap cause the whole sequence to be discarded rather than
        /// truncated.
        /// </summary>
        const int MaxPayloadBytes = 4096;

        enum State { Text, Escape, Code, Payload, PayloadEscape }

        const byte Esc = 0x1b;
        const byte Bel = 0x07;

        readonly byte[] _payload = new byte[MaxPayloadBytes];
        State _state;
        /// <summary>
        /// Holds at most four digits, so at most 9999; a fifth digit sends the sequence into
        /// discard mode.
        /// </summary>
        int _code;
        int _codeLength;
        int _payloadLength;
        bool _discard;

        public IReadOnlyList<TerminalMarker> Scan(byte[] buffer, int count)
        {
            // Fast path: outside a sequence, a chunk with no ESC byte cannot start one.
            if (_state == State.Text && Array.IndexOf(buffer, Esc, 0, count) < 0)
                return Array.Empty<TerminalMarker>();

            List<TerminalMarker>? found = null;

            for (int index = 0; index < count; index++)
            {
                byte value = buffer[index];

                switch (_state)
                {
                    case State.Text:
                        if (value == Esc) _state = State.Escape;
                        break;

                    case State.Escape:
                        // ESC ] opens an OSC sequence. A repeated ESC keeps waiting, and any other
                        // byte means a different escape, which is ignored.
                        if (value == (byte)']') BeginOsc();
                        else if (value != Esc) _state = State.Text;
                        break;

                    case State.Code:
                        if (value >= (byte)'0' && value <= (byte)'9' && _codeLength < 4)
                        {
                            _code = (_code * 10) + (value - (byte)'0');
                            _codeLength++;
                        }
                        else if (value == (byte)';')
                        {
                            _state = State.Payload;
                            // For example, ESC ] 133 ; D ; 0 BEL keeps its payload "D;0", while
                            // ESC ] 2 ; title BEL is consumed to its terminator but yields
                            // nothing.
                            _discard = _code != 7 && _code != 133;
                        }
                        else if (value == Bel)
                        {
                            _state = State.Text;
                        }
                        else if (value == Esc)
                        {
                            _discard = true;
                            _state = State.PayloadEscape;
                        }
                        else
                        {
                            _discard = true;
                            _state = State.Payload;
                        }
                        break;

                    case State.Payload:
                        if (value == Bel) Finish(ref found);
                        else if (value == Esc) _state = State.PayloadEscape;
                        else if (!_discard)
                        {
                            // Once the buffer is full, the rest of the sequence is dropped and
                            // Finish emits nothing.
                            if (_payloadLength < MaxPayloadBytes) _payload[_payloadLength++] = value;
                            else _discard = true;
                        }
                        break;

                    case State.PayloadEscape:
                        // ESC backslash terminates the sequence. ESC ] abandons it and starts a
                        // new one. Any other byte drops it without re-reading that byte.
                        if (value == (byte)'\\') Finish(ref found);
                        else if (value == (byte)']') BeginOsc();
                        else if (value != Esc) _state = State.Text;
                        break;
                }
            }

            return found ?? (IReadOnlyList<TerminalMarker>)Array.Empty<TerminalMarker>();
        }

        void BeginOsc()
        {
            _state = State.Code;
            _code = 0;
            _codeLength = 0;
            _payloadLength = 0;
            _discard = false;
        }

        void Finish(ref List<TerminalMarker>? found)
        {
            if (!_discard)
            {
                string payload = Encoding.UTF8.GetString(_payload, 0, _payloadLength);
                TerminalMarker? marker = Parse(_code, payload);
                if (marker is { } value)
                {
                    // The list is allocated only when a marker is found, so chunks without markers
                    // return the shared empty array.
                    found ??= new List<TerminalMarker>();
                    found.Add(value);
                }
            }

            _payloadLength = 0;
            _state = State.Text;
        }

        /// <summary>
        /// Payloads reach here only for codes 7 and 133, since every other code is discarded; an
        /// empty payload or an unknown first letter gives null.
        /// </summary>
        static TerminalMarker? Parse(int code, string payload)
        {
            if (code == 7)
            {
                string path = ParseFileUrl(payload);
                return path.Length > 0 ? new TerminalMarker(TerminalMarkerKind.WorkingDirectory, path: path) : null;
            }

            if (payload.Length == 0)
                return null;

            return payload[0] switch
            {
                'A' => new TerminalMarker(TerminalMarkerKind.PromptStart),
                'B' => new TerminalMarker(TerminalMarkerKind.CommandStart),
                'C' => new TerminalMarker(TerminalMarkerKind.CommandExecuting),
                'D' => new TerminalMarker(TerminalMarkerKind.CommandFinished, ParseExitCode(payload)),
                _ => null
            };
        }

        /// <summary>
        /// For example, "D;0" gives 0, "D;-1" gives -1, "D;1;extra" reads only "1", and "D" or "D;"
        /// gives null.
        /// </summary>
        static int? ParseExitCode(string payload)
        {
            if (payload.Length < 3 || payload[1] != ';') return null;
            int end = payload.IndexOf(';', 2);
            string text = end < 0 ? payload.Substring(2) : payload.Substring(2, end - 2);
            return int.TryParse(
                text,
                NumberStyles.AllowLeadingSign,
                CultureInfo.InvariantCulture,
                out int value) ? value : null;
        }

        static string ParseFileUrl(string payload)
        {
            if (!payload.StartsWith("file://", StringComparison.Ordinal)) return string.Empty;
            int slash = payload.IndexOf('/', "file://".Length);
            if (slash < 0) return string.Empty;

            string raw = Uri.UnescapeDataString(payload.Substring(slash));
            if (raw.Length >= 3 && raw[0] == '/' && char.IsAsciiLetter(raw[1]) && raw[2] == ':')
                raw = raw.Substring(1).Replace('/', '\\');
            return raw;
        }
    }
}
