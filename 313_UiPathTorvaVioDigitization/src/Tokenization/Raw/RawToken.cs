/*
 * Pairs a single token with its font and rotation context. The JSON constructor lets Newtonsoft
 * rebuild tokens from serialized pages.
 */
using System.Diagnostics;

using Newtonsoft.Json;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    [DebuggerDisplay("{Token.Char}")]
    internal struct RawToken
    {
        public readonly Token Token;
        public readonly TokenContext Context;

        [JsonConstructor]
        public RawToken(Token token, TokenContext context)
        {
            this.Token = token;
            this.Context = context;
        }
    }
}
